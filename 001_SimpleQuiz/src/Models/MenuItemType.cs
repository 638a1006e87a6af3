/*
 * Two menu item kinds, with implicit values: Browse is 0 and About is 1.
 */
namespace SimpleQuiz.Models
{
    public enum MenuItemType
    {
        Browse,
        About
    }
}
