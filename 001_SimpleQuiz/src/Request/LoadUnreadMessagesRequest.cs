/*
 * Request for the "unread" action with the paging fields page and limit, both always posted.
 */
namespace SimpleQuiz.Request
{
    public class LoadUnreadMessagesRequest : BaseRequest
    {
        public int page { get; set; }
        public int limit { get; set; }

        public LoadUnreadMessagesRequest() : base()
        {
            action = "unread";
        }
    }
}
