/*
 * Immutable success flag and message. The one-argument constructor leaves message null; the
 * two-argument one chains to it and then sets the message.
 */
namespace AlvoDex.Model.Results
{
    public class Result : IResult
    {
        public Result(bool success, string message) : this(success)
        {
            this.message = message;
        }

        public Result(bool success)
        {
            isSuccess = success;
        }

        public bool isSuccess { get; }
        public string message { get; }
    }
}
