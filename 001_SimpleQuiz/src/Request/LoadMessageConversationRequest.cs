/*
 * Request for the "topic" action, adding an Id posted as a number.
 */
namespace SimpleQuiz.Request
{
    public class LoadMessageConversationRequest : BaseRequest
    {
        public long Id { get; set; }

        public LoadMessageConversationRequest() : base()
        {
            action = "topic";
        }
    }
}
