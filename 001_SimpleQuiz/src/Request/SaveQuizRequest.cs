/*
 * Request for the "save" action; the Quiz object is posted as JSON text, with dates in the format
 * RestService sets globally.
 */
using SimpleQuiz.Models;

namespace SimpleQuiz.Request
{
    public class SaveQuizRequest : BaseRequest
    {
        public Quiz Quiz { get; set; }
        public string Luogo { get; set; }
        public string Tempo { get; set; }

        public SaveQuizRequest() : base()
        {
            action = "save";
        }
    }
}
