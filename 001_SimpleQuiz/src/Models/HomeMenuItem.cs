/*
 * Pairs a MenuItemType identifier with the title shown for that menu entry.
 */
namespace SimpleQuiz.Models
{
    public class HomeMenuItem
    {
        public MenuItemType Id { get; set; }

        public string Title { get; set; }
    }
}
