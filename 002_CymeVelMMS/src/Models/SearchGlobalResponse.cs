/*
 * XML model of global search results, with Group elements held as MMSGroup entries.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace CymeVel.MMS.Models
{
    [XmlRoot("SearchGlobal")]
    public class SearchGlobalResponse
    {
        [XmlElement("Group")]
        public List<MMSGroup> Groups { get; set; }
    }
}
