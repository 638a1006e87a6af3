/*
 * List reply for a message conversation, with results as Messaggio items.
 */
using SimpleQuiz.Models;

namespace SimpleQuiz.Response
{
    public class LoadMessageConversationResponse : ListResponse<Messaggio>
    {
    }

}
