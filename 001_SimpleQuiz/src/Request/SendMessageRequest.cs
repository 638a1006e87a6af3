/*
 * Request for the "send" action with Oggetto, Testo and IdMessaggio.
 */
namespace SimpleQuiz.Request
{
    public class SendMessageRequest : BaseRequest
    {
        public string Oggetto { get; set; }
        public string Testo { get; set; }
        public long IdMessaggio { get; set; }

        public SendMessageRequest() : base()
        {
            action = "send";
        }
    }
}
