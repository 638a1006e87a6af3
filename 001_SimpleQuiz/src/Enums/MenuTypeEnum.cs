/*
 * Names five menu destinations with explicit integer values from 0 to 4.
 */
namespace SimpleQuiz.Enums
{
    public enum MenuTypeEnum
    {
        Home = 0,
        Registrazione = 1,
        Login = 2,
        Corso = 3,
        Messaggi = 4
    }
}
