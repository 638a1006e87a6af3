/*
 * Request for the "get_spiegazione" action, adding a numeric id field.
 */
namespace SimpleQuiz.Request
{
    public class LoadSpiegazioneRequest : BaseRequest
    {
        public long id { get; set; }

        public LoadSpiegazioneRequest() : base()
        {
            action = "get_spiegazione";
        }
    }
}
