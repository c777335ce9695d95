/*
 * Two XML models share the Services root element: a paged list of Service entries and a menu of
 * Group entries. The root alone cannot tell them apart, so the caller picks which type to
 * deserialize into.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace CymeVel.MMS.Models
{
    [XmlRoot("Services")]
    public class ServiceAccountsGroupedResponse
    {
        [XmlAttribute("total")]
        public int Total { get; set; }

        [XmlAttribute("start")]
        public int Start { get; set; }

        [XmlAttribute("more")]
        public bool More { get; set; }

        [XmlElement("Service")]
        public List<MMSService> Services { get; set; }
    }

    [XmlRoot("Services")]
    public class ServicesMenuResponse
    {
        [XmlElement("Group")]
        public List<MMSServiceGroup> StreamingServices { get; set; }
    }
}
