/*
 * Request handed to the integration router: a numeric detail type, a JSON body, an access token
 * and a service URL.
 */
namespace AlvoDex.Model.ClientModels
{
    public class RequestFromClientModel
    {
        public int requestDetailType { get; set; }
        public string requestBody { get; set; }
        public string accessToken { get; set; }
        public string serviceUrl { get; set; }
    }
}
