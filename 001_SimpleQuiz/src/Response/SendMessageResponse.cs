/*
 * On success, the message text holds a JSON Messaggio, which the property parses on first read.
 */
using Newtonsoft.Json;
using SimpleQuiz.Models;

namespace SimpleQuiz.Response
{
    public class SendMessageResponse : SuccessMessageResponse
    {
        private Messaggio _messaggio = null;

        public Messaggio Messaggio
        {
            get
            {
                // The value is parsed once and cached. While success is false, the property
                // returns null and checks again on each read.
                if (_messaggio == null)
                {
                    if (success)
                    {
                        _messaggio = JsonConvert.DeserializeObject<Messaggio>(message);
                    }
                }
                return _messaggio;
            }
        }
    }

}
