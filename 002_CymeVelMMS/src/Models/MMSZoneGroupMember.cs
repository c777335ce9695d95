/*
 * XML model of one zone group member: guid, name and icon attributes, plus an integer member
 * attribute.
 */
using System;
using System.Xml.Serialization;

namespace CymeVel.MMS.Models
{
    public class MMSZoneGroupMember
    {
        [XmlAttribute("guid")]
        public Guid Guid { get; set; }

        [XmlAttribute("name")]
        public string Name { get; set; }

        [XmlAttribute("icon")]
        public string Icon { get; set; }

        [XmlAttribute("member")]
        public int Member { get; set; }
    }
}
