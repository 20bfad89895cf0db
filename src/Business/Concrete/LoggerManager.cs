/*
 * ErrorLog and InfoLog both wrap the text in an ErrorModel and POST it to defaultServiceUrl,
 * unless a non-empty URL is passed in. They differ in the endpoint path and in blocking: ErrorLog
 * waits on a synchronous call, while InfoLog returns a Task the caller can await.
 */
namespace AlvoDex.Business.Concrete
{
    using Model;
    using Newtonsoft.Json;
    using RestSharp;
    using System;
    using System.Threading.Tasks;

    /// <summary>
    /// Posts messages as JSON to the collection service, each call waiting at most 10 seconds; the
    /// response is not read.
    /// </summary>
    public static class LoggerManager
    {
        /// <summary>
        /// This is a public mutable field. Changing it redirects every later call that passes no
        /// URL.
        /// </summary>
        public static string defaultServiceUrl = "https://collections.example/api/v1";

        /// <summary>
        /// The SQL and customer managers call this from their catch blocks before rethrowing or
        /// returning, so each failure first waits on this HTTP call.
        /// </summary>
        public  static void ErrorLog(string errorMessage, string _serviceUrl = null)
        {
            if(string.IsNullOrEmpty(_serviceUrl))
            {
                _serviceUrl = defaultServiceUrl;
            }
            ErrorModel parameters = new ErrorModel { ErrorMessage = errorMessage };
            var client = new RestClient();
            client.Timeout = 10000;
            var request = new RestRequest(_serviceUrl + "/error/error-log-from-app", Method.POST);
            request.AddHeader("Content-Type", "application/json");
            string body = JsonConvert.SerializeObject(parameters);
            request.AddParameter("application/json", body, ParameterType.RequestBody);
            client.Execute(request);
        }

        public async static Task InfoLog(string message, string _serviceUrl = null)
        {
            if (string.IsNullOrEmpty(_serviceUrl))
            {
                _serviceUrl = defaultServiceUrl;
            }

            ErrorModel parameters = new ErrorModel { ErrorMessage = message };
            var client = new RestClient();
            client.Timeout = 10000;
            var request = new RestRequest( _serviceUrl + "/error/info-log-from-app", Method.POST);
            request.AddHeader("Content-Type", "application/json");
            string body = JsonConvert.SerializeObject(parameters);
            request.AddParameter("application/json", body, ParameterType.RequestBody);
            // RestSharp's ExecuteAsync is awaited, so the task completes once the POST finishes or
            // times out.
            await client.ExecuteAsync(request);
        }
    }
}
