namespace AlvoDex.Model.LogoModel
{
    /// <summary>
    /// The parameter screens' lists, each a label/value JSON array.
    /// </summary>
    public class ErpParameterSelectListModel
    {
        public string ProjectCodes { get; set; }
        public string SalesmanCodes { get; set; }
        public string SpecialCodes { get; set; }
        public string AuthCodes { get; set; }
        public string ReferenceCodes { get; set; }
        public string DekontSerialCodes { get; set; }
    }
}
