/*
 * XML model of a Zones reply, with an AreEqual check that compares two replies.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace CymeVel.MMS.Models
{
    [XmlRoot("Zones")]
    public class ZonesResponse
    {
        [XmlElement("Zone")]
        public List<MMSZone> Zones { get; set; }

        public static bool AreEqual(ZonesResponse response1, ZonesResponse response2)
        {
            if (response1 == null || response2 == null)
                return response1 == null && response2 == null;

            // Two null Zones lists count as equal, while one null list or unequal counts does not.
            // Zones are compared by index, so a reordered list counts as different, and
            // MMSZone.AreEqual decides each pair.
            if (response1.Zones == null && response2.Zones == null)
                return true;

            if ((response1.Zones == null || response2.Zones == null)
                || (response1.Zones.Count != response2.Zones.Count))
                return false;

            for (int i = 0; i < response1.Zones.Count; i++)
            {
                if (!MMSZone.AreEqual(response1.Zones[i], response2.Zones[i]))
                    return false;
            }
            
            return true;
        }
    }
}
