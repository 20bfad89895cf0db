using AlvoDex.HelperClasses;
using AlvoDex.LogoApp.Models;
using ErpHost;

namespace AlvoDex.Services
{
    public static class AppOperationServices
    {
        public static UserConfig getUserInformation()
        {
            return AppHelper.Instance().GetUserConfig();
        }

        /// <summary>
        /// The connection string of the ERP's own SQL Server database.
        /// </summary>
        public static string getConnectionString()
        {
            return ErpSession.ConnectionString;
        }
    }
}
