/*
 * Account entry that carries only an isAssigned flag beyond MMSItem.
 */
using System.Xml.Serialization;

namespace CymeVel.MMS.Models
{
    public class MMSServiceAccountInfoGrouped : MMSItem
    {
        [XmlAttribute("isAssigned")]
        public bool IsAssigned { get; set; }
    }
}
