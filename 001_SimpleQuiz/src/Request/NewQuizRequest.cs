/*
 * Request for the "quiz" action; its int and long fields are always posted, 0 included, and arg
 * and cat go out as null-valued keys when unset.
 */
namespace SimpleQuiz.Request
{
    public class NewQuizRequest : BaseRequest
    {
        public int ex { get; set; }
        public string arg { get; set; }
        public string cat { get; set; }
        public long id { get; set; }
        public int completa { get; set; }
        public int riperr { get; set; }
        public int difficili { get; set; }
        public int redo { get; set; }
        
        public NewQuizRequest() : base()
        {
            action = "quiz";
        }
    }

}
