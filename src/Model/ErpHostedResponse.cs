using System.Collections.Generic;

namespace AlvoDex.Model
{
    /// <summary>
    /// What a Logo checked form answers: the LOGICALREFs of the ticked rows.
    /// </summary>
    public class ErpHostedResponse
    {
        public List<int> checkedIds { get; set; } = new List<int>();
    }
}
