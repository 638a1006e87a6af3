/*
 * Request for the "list" action carrying only the base fields.
 */
namespace SimpleQuiz.Request
{
    public class LoadSchedeRequest : BaseRequest
    {
        public LoadSchedeRequest() : base()
        {
            action = "list";
        }
    }
}
