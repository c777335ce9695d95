/*
 * XML model of a search screen reply, holding its Group elements as MMSGroup entries.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace CymeVel.MMS.Models
{
    [XmlRoot("SearchScreen")]
    public class SearchScreenResponse
    {
        [XmlElement("Group")]
        public List<MMSGroup> Groups { get; set; }
    }
}
