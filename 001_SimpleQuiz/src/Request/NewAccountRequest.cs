/*
 * Request for the "register" action; nick, pwd, cognome, nome and email go out as fields named
 * exactly like these properties.
 */
namespace SimpleQuiz.Request
{
    public class NewAccountRequest : BaseRequest
    {
        public string nick { get; set; }
        public string pwd { get; set; }
        public string cognome { get; set; }
        public string nome { get; set; }
        public string email { get; set; }

        public NewAccountRequest() : base()
        {
            action = "register";
        }
    }

}
