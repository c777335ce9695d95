/*
 * Base of the XML item models, holding the guid, name and artGuid attributes; both Guid attributes
 * need valid Guid text to deserialize.
 */
using System;
using System.Xml.Serialization;

namespace CymeVel.MMS.Models
{
    public class MMSItem
    {
        [XmlAttribute("guid")]
        public Guid Guid { get; set; }
        [XmlAttribute("name")]
        public string Name { get; set; }
        [XmlAttribute("artGuid")]
        public Guid ArtGuid { get; set; }
    }
}
