/*
 * XML model of a paged Titles reply: Title elements with total, start and more attributes. Items
 * returns the same list for IItemsResponse and is not serialized.
 */
using System.Collections;
using System.Collections.Generic;
using System.Xml.Serialization;

using CymeVel.MMS.Interfaces;

namespace CymeVel.MMS.Models
{
    [XmlRoot("Titles")]
    public class TitleResponse : IItemsResponse
    {
        [XmlAttribute("total")]
        public int Total { get; set; }

        [XmlAttribute("start")]
        public int Start { get; set; }

        [XmlAttribute("more")]
        public bool More { get; set; }

        [XmlElement("Title")]
        public List<MMSTitle> Titles { get; set; }

        [XmlIgnore]
        public IEnumerable Items { get { return Titles; } }
    }
}
