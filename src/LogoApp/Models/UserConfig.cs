namespace AlvoDex.LogoApp.Models
{
    /// <summary>
    /// The logged-in ERP user's session, as the host hands it over in JSON.
    /// </summary>
    public class UserConfig
    {
        public string Username { get; set; }
        public string UserPass { get; set; }
        public int FirmNr { get; set; }
        public string CurrentPeriod { get; set; }
        public string Company { get; set; }
        public int Branch { get; set; }
    }
}
