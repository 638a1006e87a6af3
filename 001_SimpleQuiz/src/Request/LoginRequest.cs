/*
 * Request for the "login_allievo" action; Username, Password, CodiceScuola and Lingua are posted
 * as form fields, and null strings are kept as keys.
 */
using System.Net.Http;

namespace SimpleQuiz.Request
{
    public class LoginRequest : BaseRequest
    {
        public string Username { get; set; }
        public string Password { get; set; }
        public string CodiceScuola { get; set; }
        public string Lingua { get; set; }

        public LoginRequest() : base()
        {
            action = "login_allievo";
        }
    }
}
