/*
 * Success flag and message pair returned by an integration API call.
 */
namespace AlvoDex.Model
{
    public class IntegrationApiResult
    {
        public bool isSuccess { get; set; }
        public string message { get; set; }
    }
}
