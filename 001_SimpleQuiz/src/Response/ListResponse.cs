/*
 * Paged list reply with results and total; pages stays null when the reply omits it.
 */
using SimpleQuiz.Models;
using System.Collections.Generic;

namespace SimpleQuiz.Response
{
    public class ListResponse<T> : IBaseResponse
    {
        public IEnumerable<T> results { get; set; }
        public long total { get; set; }

        public int? pages { get; set; }
    }
}
