/*
 * Group of PickItem children whose name attribute is parsed into MMSGroupType; text that matches
 * no enum member makes deserialization fail.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using CymeVel.MMS.Enums;

namespace CymeVel.MMS.Models
{
    public class MMSGroup
    {
        [XmlAttribute("id")]
        public Guid Guid { get; set; }
        [XmlAttribute("name")]
        public MMSGroupType Type { get; set; }
        [XmlElement("PickItem")]
        public List<MMSPickItem> Items { get; set; }
    }
}
