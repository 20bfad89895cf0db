/*
 * A failed result whose only content is its message.
 */
namespace AlvoDex.Model.Results
{
    public class ErrorResult : Result
    {
        public ErrorResult(string message) : base(false, message)
        {
        }
    }
}
