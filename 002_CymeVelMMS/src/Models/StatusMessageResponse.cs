/*
 * XML model of a StatusMessage reply carrying a single message attribute.
 */
using System.Xml.Serialization;

using CymeVel.MMS.Interfaces;

namespace CymeVel.MMS.Models
{
    [XmlRoot("StatusMessage")]
    public class StatusMessageResponse
    {
        [XmlAttribute("message")]
        public string Message { get; set; }
    }
}
