namespace SimpleQuiz.Response
{
    /// <summary>
    /// Marks the classes that a web service reply is read into.
    /// </summary>
    public interface IBaseResponse
    {
    }
}
