namespace AlvoDex.Model
{
    /// <summary>
    /// One booking outcome as the collection service's afterIntegrationOrder endpoint takes it.
    /// </summary>
    public class IntegrationApiModel
    {
        public int Orderid { get; set; }
        public bool IsSuccessful { get; set; }
        public string ReturnResult { get; set; }
        public string ErrorCode { get; set; }
        public string ErrorDesc { get; set; }
        public string ErpFisNo { get; set; }
    }
}
