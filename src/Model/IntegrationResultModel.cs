/*
 * Outcome of one booking. The Logo booking stores its ERP reference in both ReturnResult and
 * DocumentId.
 */
namespace AlvoDex.Model
{
    public class IntegrationResultModel
    {
        public bool IsSuccess { get; set; }
        public string ReturnResult { get; set; }
        public string ErrorCode { get; set; }
        public string ErrorDesc { get; set; }
        public string DocumentId { get; set; }
    }
}
