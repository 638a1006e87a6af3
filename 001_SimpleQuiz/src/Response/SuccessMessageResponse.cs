/*
 * Generic reply with a success flag and a message string.
 */
namespace SimpleQuiz.Response
{
    public class SuccessMessageResponse : IBaseResponse
    {
        public bool success { get; set; }

        public string message { get; set; }
    }
}
