/*
 * Menu entry with a label, an image name and the command run on selection.
 */
using System.Windows.Input;

namespace SimpleQuiz.Models
{
    public class MenuLink
    {
        public string Text { get; set; }
        public string Image { get; set; }
        public ICommand Command { get; set; }
    }
}
