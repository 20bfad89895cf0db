/*
 * A Result that also carries a payload of type T. It offers the same constructors as Result, with
 * or without a message, and Data cannot change after construction.
 */
namespace AlvoDex.Model.Results
{
    public class DataResult<T> : Result, IDataResult<T>
    {
        public DataResult(T data, bool success, string message) : base(success, message)
        {
            Data = data;
        }

        public DataResult(T data, bool success) : base(success)
        {
            Data = data;
        }

        public T Data { get; }
    }
}
