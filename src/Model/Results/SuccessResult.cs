/*
 * Result that is always successful and whose message is always null.
 */
namespace AlvoDex.Model.Results
{
    public class SuccessResult : Result
    {
        public SuccessResult() : base(true)
        {
        }
    }
}
