/*
 * XML model of a users reply whose PickItem elements become MMSUser entries.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace CymeVel.MMS.Models
{
    [XmlRoot("Users")]
    public class UsersResponse
    {
        [XmlElement("PickItem")]
        public List<MMSUser> Users { get; set; }
    }
}
