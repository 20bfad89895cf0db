/*
 * A failed data result that still carries its data, with or without a message.
 */
namespace AlvoDex.Model.Results
{
    public class ErrorDataResult<T> : DataResult<T>
    {
        public ErrorDataResult(T data, string message) : base(data, false, message)
        {
        }

        public ErrorDataResult(T data) : base(data, false)
        {
        }
    }
}
