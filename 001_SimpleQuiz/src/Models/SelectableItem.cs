/*
 * Wraps any item with a selection flag, which starts false.
 */
#region

using System.Runtime.CompilerServices;

#endregion

namespace SimpleQuiz.Models
{
    public class SelectableItem<T> 
    {
        public T Item { get; set; }
        public bool IsSelected { get; set; }

        public SelectableItem(T item)
        {
            Item = item;
        }
    }
}
