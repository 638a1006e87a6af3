/*
 * Request for the "logout_allievo" action with only the base fields.
 */
namespace SimpleQuiz.Request
{
    public class LogoutRequest : BaseRequest
    {
        public LogoutRequest() : base()
        {
            action = "logout_allievo";
        }
    }
}
