/*
 * XML model of a zone group's members, read from ZoneGroupMember elements.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace CymeVel.MMS.Models
{
    [XmlRoot("ZoneGroup")]
    public class ZoneGroupResponse
    {
        [XmlElement("ZoneGroupMember")]
        public List<MMSZoneGroupMember> Members { get; set; }
    }
}
