/*
 * Request for the "stats" action with only the base fields.
 */
namespace SimpleQuiz.Request
{
    public class StatisticsRequest : BaseRequest
    {
        public StatisticsRequest() : base()
        {
            action = "stats";
        }
    }
}
