/*
 * Request for the "set-read" action; Id is a string here and Read is an integer.
 */
namespace SimpleQuiz.Request
{
    public class SetMessageUnreadRequest : BaseRequest
    {
        public string Id { get; set; }
        public int Read { get; set; }

        public SetMessageUnreadRequest() : base()
        {
            action = "set-read";
        }
    }
}
