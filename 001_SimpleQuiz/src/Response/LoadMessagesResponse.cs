/*
 * List reply for the message list, with results as Messaggio items.
 */
using SimpleQuiz.Models;

namespace SimpleQuiz.Response
{
    public class LoadMessagesResponse : ListResponse<Messaggio>
    {
    }

}
