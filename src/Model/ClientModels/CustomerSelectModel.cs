namespace AlvoDex.Model.ClientModels
{
    /// <summary>
    /// The debtor list's filters. Code lists are comma separated; an empty filter is left out.
    /// </summary>
    public class CustomerSelectModel
    {
        public string customerCode { get; set; }
        public string code1 { get; set; }
        public string code2 { get; set; }
        public string code3 { get; set; }
        public string code4 { get; set; }
        public string code5 { get; set; }
        public string netsisGroupCode { get; set; }
        public string currencyType { get; set; }
        public string balanceStart { get; set; }
        public string balanceEnd { get; set; }
        public string department { get; set; }
        public string division { get; set; }
        public int companyNr { get; set; }
        public int firmNumber { get; set; }
    }
}
