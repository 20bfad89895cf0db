namespace AlvoDex.Model
{
    /// <summary>
    /// What the Netsis lookup answers: the picked row's ReturnIndex field, empty when nothing is picked.
    /// </summary>
    public class ErpHostedNetsisResponse
    {
        public string result_Data { get; set; }
    }
}
