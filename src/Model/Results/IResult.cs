/*
 * Read-only success flag and message shared by every result type.
 */
namespace AlvoDex.Model.Results
{
    public interface IResult
    {
        bool isSuccess { get; }
        string message { get; }
    }
}
