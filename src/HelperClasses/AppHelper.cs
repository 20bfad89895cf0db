using AlvoDex.LogoApp.Common;
using AlvoDex.LogoApp.Models;
using ErpHost;

namespace AlvoDex.HelperClasses
{
    /// <summary>
    /// The bridge to the hosting ERP's session: models go to the host as JSON, and the host's JSON
    /// answers are read back into models.
    /// </summary>
    public class AppHelper : Singleton<AppHelper>
    {
        public enum ModeTypes
        {
            check
        }

        /// <summary>
        /// Opens a Netsis lookup and returns the host's answer, {"result_Data": picked value}.
        /// </summary>
        public string OpenLookUp(NetsisNetLookUp lookUp)
        {
            return ErpSession.OpenLookUp(lookUp.Serialize());
        }

        /// <summary>
        /// Opens a Logo report form; in check mode the answer is {"checkedIds": [...]}.
        /// </summary>
        public string OpenForm(string report, ModeTypes mode, string parametres)
        {
            return ErpSession.OpenForm(report, mode.ToString(), parametres);
        }

        public UserConfig GetUserConfig()
        {
            return JsonSerializer<UserConfig>.DeSerialize(ErpSession.UserConfigJson);
        }

        public string GetNetsisTrustedUpkey()
        {
            return ErpSession.TrustedUpkey;
        }
    }
}
