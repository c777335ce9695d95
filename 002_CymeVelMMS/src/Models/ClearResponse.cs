/*
 * Maps an XML Clear element, reading its guid attribute into a Guid.
 */
using System;
using System.Xml.Serialization;

namespace CymeVel.MMS.Models
{
    [XmlRoot("Clear")]
    public class ClearResponse
    {
        [XmlAttribute("guid")]
        public Guid Guid { get; set; }
    }
}
