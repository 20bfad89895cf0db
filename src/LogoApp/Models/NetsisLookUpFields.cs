namespace AlvoDex.LogoApp.Models
{
    /// <summary>
    /// One column of a Netsis lookup; FieldType 1 is text.
    /// </summary>
    public class NetsisLookUpFields
    {
        public string FieldCaption { get; set; }
        public string FieldName { get; set; }
        public int FieldType { get; set; }
    }
}
