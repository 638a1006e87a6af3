/*
 * List reply of Quiz sheets, plus one maxErrori value for the whole list.
 */
using SimpleQuiz.Models;

namespace SimpleQuiz.Response
{
    public class LoadSchedeResponse : ListResponse<Quiz>
    {
        public int maxErrori { get; set; }

    }

}
