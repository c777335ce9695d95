/*
 * XML model of a paged play-history list: PlayHistory child elements plus total, start and more
 * attributes.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace CymeVel.MMS.Models
{
    [XmlRoot("PlayHistory")]
    public class PlayHistoryResponse
    {
        [XmlAttribute("total")]
        public int Total { get; set; }

        [XmlAttribute("start")]
        public int Start { get; set; }

        [XmlAttribute("more")]
        public bool HasMore { get; set; }

        [XmlElement("PlayHistory")]
        public List<MMSPlayHistory> PlayHistory { get; set; }
    }
}
