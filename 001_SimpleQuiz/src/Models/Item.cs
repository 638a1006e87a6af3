/*
 * Plain record with string identifier, text and description, stored by MockDataStore.
 */
namespace SimpleQuiz.Models
{
    public class Item
    {
        public string Id { get; set; }
        public string Text { get; set; }
        public string Description { get; set; }
    }
}
