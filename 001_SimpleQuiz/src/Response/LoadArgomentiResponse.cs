/*
 * List reply whose results deserialize as ArgomentoQuiz topics, with no extra fields.
 */
using SimpleQuiz.Models;

namespace SimpleQuiz.Response
{
    public class LoadArgomentiResponse : ListResponse<ArgomentoQuiz>
    {
    }

}
