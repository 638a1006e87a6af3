/*
 * Unread-message reply, not a ListResponse: an int total and Messaggio results, with no pages.
 */
using SimpleQuiz.Models;
using System.Collections.Generic;

namespace SimpleQuiz.Response
{
    public class LoadUnreadMessagesResponse : IBaseResponse
    {
        public int total { get; set; }
        public IEnumerable<Messaggio> results { get; set; }
    }
}
