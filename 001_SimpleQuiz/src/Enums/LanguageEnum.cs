/*
 * Lists three languages, each pinned to an explicit, non-consecutive integer value.
 */
namespace SimpleQuiz.Enums
{
    public enum LanguageEnum
    {
        Italiano = 0,
        Francese = 3,
        Tedesco = 7
    }
}
