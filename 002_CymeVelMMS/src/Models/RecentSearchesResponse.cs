/*
 * XML model of recent searches, read from PickItem elements into MMSPickItem entries.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace CymeVel.MMS.Models
{
    [XmlRoot("RecentSearches")]
    public class RecentSearchesResponse
    {
        [XmlElement("PickItem")]
        public List<MMSPickItem> RecentSearches { get; set; }
    }
}
