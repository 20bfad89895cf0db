using System.Collections.Generic;
using AlvoDex.LogoApp.Common;

namespace AlvoDex.LogoApp.Models
{
    /// <summary>
    /// A Netsis lookup over ViewName, handed to the host as JSON; the picked row's field at
    /// ReturnIndex comes back.
    /// </summary>
    public class NetsisNetLookUp : BaseSerializer<NetsisNetLookUp>
    {
        public List<NetsisLookUpFields> LookUpFields { get; set; } = new List<NetsisLookUpFields>();
        public string LookUpCation { get; set; }
        public int ReturnIndex { get; set; }
        public string ViewName { get; set; }
    }
}
