/*
 * XML model of a paged scenes reply: Scene elements with total, start and more attributes. They
 * are also exposed untyped through Items, which the serializer ignores.
 */
using System.Collections;
using System.Collections.Generic;
using System.Xml.Serialization;

using CymeVel.MMS.Interfaces;

namespace CymeVel.MMS.Models
{
    [XmlRoot("Scenes")]
    public class ScenesResponse : IItemsResponse
    {
        [XmlAttribute("total")]
        public int Total { get; set; }

        [XmlAttribute("start")]
        public int Start { get; set; }

        [XmlAttribute("more")]
        public bool More { get; set; }

        [XmlElement("Scene")]
        public List<MMSScene> Scenes { get; set; }
        [XmlIgnore]
        public IEnumerable Items { get { return Scenes; } }
    }
}
