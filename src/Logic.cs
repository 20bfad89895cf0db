using ErpHost;

namespace AlvoDex
{
    public static class Logic
    {
        /// <summary>
        /// The hosting ERP product: "NETSIS" for Netsis, "TIGER" for Logo Tiger.
        /// </summary>
        public static string GetAppName()
        {
            return ErpSession.AppName;
        }
    }
}
