/*
 * Message body with a single error text.
 */
namespace AlvoDex.Model
{
    public class ErrorModel
    {
        public string ErrorMessage { get; set; }
    }
}
