/*
 * XML model of a Navigate reply, carrying the page and url attributes.
 */
using System.Xml.Serialization;

namespace CymeVel.MMS.Models
{
    [XmlRoot("Navigate")]
    public class NavigateResponse
    {
        [XmlAttribute("page")]
        public string Page { get; set; }

        [XmlAttribute("url")]
        public string Url { get; set; }
    }
}
