using System;
using System.IO;
using System.Linq;
using AlvoDex.Business.Concrete;
using Newtonsoft.Json.Linq;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace AlvoDex.Tests
{
    /// <summary>
    /// Sets the ERP session the way the host does, with the stand-ins that run.sh starts.
    /// </summary>
    internal static class Session
    {
        public static readonly string ServiceUrl = Environment.GetEnvironmentVariable("COLLECTION_SERVICE_URL") ?? "http://127.0.0.1:18080";
        public static readonly string Token = Environment.GetEnvironmentVariable("COLLECTION_SERVICE_TOKEN") ?? "standin-token";

        public static void Use(string product, string pick = "", string period = "3", string user = "LOGO")
        {
            Environment.SetEnvironmentVariable("ERP_APP_NAME", product);
            Environment.SetEnvironmentVariable("ERP_USER_CONFIG", "{\"Username\":\"" + user + "\",\"UserPass\":\"1\",\"FirmNr\":7,\"CurrentPeriod\":\"" + period + "\",\"Company\":\"NETSISDB\",\"Branch\":0}");
            LoggerManager.defaultServiceUrl = ServiceUrl;
            Console.SetIn(new StringReader(pick + Environment.NewLine));
        }

        /// <summary>What the collection-service stand-in has received so far.</summary>
        public static string ServiceLog()
        {
            return File.ReadAllText(Environment.GetEnvironmentVariable("COLLECTION_SERVICE_LOG"));
        }

        /// <summary>One key of every row of a label/value list.</summary>
        public static string[] Values(string json, string key = "value")
        {
            return JArray.Parse(json).Select(row => (string)row[key]).ToArray();
        }
    }
}
