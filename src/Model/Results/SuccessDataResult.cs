/*
 * Data result whose isSuccess is always true, with or without a message.
 */
namespace AlvoDex.Model.Results
{
    public class SuccessDataResult<T> : DataResult<T>
    {
        public SuccessDataResult(T data, string message) : base(data, true, message)
        {
        }

        public SuccessDataResult(T data) : base(data, true)
        {
        }
    }
}
