/*
 * Result contract that adds a read-only payload of type T.
 */
namespace AlvoDex.Model.Results
{
    public interface IDataResult<T> : IResult
    {
        T Data { get; }
    }
}
