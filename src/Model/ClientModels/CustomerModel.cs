/*
 * Plain customer record: a numeric id, plus code, description, tckn, email and phone as text.
 */
namespace AlvoDex.Model.ClientModels
{
    public class CustomerModel
    {
        public int id { get; set; }
        public string code { get; set; }
        public string description { get; set; }
        public string tckn { get; set; }
        public string email { get; set; }
        public string phone { get; set; }
    }
}
