// Stand-in for the hosting ERP program (Netsis or Logo Tiger): its session and its pickers.
// The real host hands this library the session and opens its own lookup windows; here the
// session comes from environment variables, and a picker prints what it asks on standard
// output and reads the user's pick from standard input (an empty line: nothing picked).
using System;
using System.Linq;
using Newtonsoft.Json;

namespace ErpHost
{
    public static class ErpSession
    {
        /// <summary>ERP_APP_NAME: "NETSIS" or "TIGER".</summary>
        public static string AppName
        {
            get { return Environment.GetEnvironmentVariable("ERP_APP_NAME") ?? ""; }
        }

        /// <summary>ERP_USER_CONFIG: the logged-in user as JSON (Username, UserPass, FirmNr, CurrentPeriod, Company, Branch).</summary>
        public static string UserConfigJson
        {
            get { return Environment.GetEnvironmentVariable("ERP_USER_CONFIG") ?? "{}"; }
        }

        /// <summary>ERP_CONNECTION_STRING: the ERP database's SQL Server connection string.</summary>
        public static string ConnectionString
        {
            get { return Environment.GetEnvironmentVariable("ERP_CONNECTION_STRING"); }
        }

        /// <summary>ERP_TRUSTED_UPKEY: Netsis's trusted key for NetOpenX sessions.</summary>
        public static string TrustedUpkey
        {
            get { return Environment.GetEnvironmentVariable("ERP_TRUSTED_UPKEY") ?? ""; }
        }

        /// <summary>
        /// A Netsis lookup: the pick is the value of the lookup's return field.
        /// </summary>
        public static string OpenLookUp(string lookUpJson)
        {
            Console.WriteLine("Lookup " + lookUpJson);
            string pick = (Console.In.ReadLine() ?? "").Trim();
            return JsonConvert.SerializeObject(new { result_Data = pick });
        }

        /// <summary>
        /// A Logo report form in check mode: the pick is a comma list of the ticked LOGICALREFs.
        /// </summary>
        public static string OpenForm(string report, string mode, string parameters)
        {
            Console.WriteLine("Form " + report + " (" + mode + ", " + parameters + ")");
            string pick = (Console.In.ReadLine() ?? "").Trim();
            int[] ids = pick.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(id => int.Parse(id.Trim())).ToArray();
            return JsonConvert.SerializeObject(new { checkedIds = ids });
        }
    }
}
