/*
 * Request for the "args" action with only the base fields.
 */
namespace SimpleQuiz.Request
{
    public class LoadArgomentiRequest : BaseRequest
    {
        public LoadArgomentiRequest() : base()
        {
            action = "args";
        }
    }
}
