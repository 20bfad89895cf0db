namespace AlvoDex.Model
{
    /// <summary>
    /// Group-code lists, each a label/value JSON array.
    /// </summary>
    public class GroupCodeModel
    {
        public string code1List { get; set; }
        public string code2List { get; set; }
        public string code3List { get; set; }
        public string code4List { get; set; }
        public string code5List { get; set; }
        public string netsisGroupCodes { get; set; }
    }
}
