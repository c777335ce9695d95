/*
 * XML model of all zone groups plus a utcNow attribute string. It offers an order-sensitive
 * comparison of two replies and a parser for the timestamp.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace CymeVel.MMS.Models
{
    [XmlRoot("ZoneGroups")]
    public class ZoneGroupsResponse
    {
        [XmlElement("ZoneGroup")]
        public List<MMSZoneGroup> ZoneGroups { get; set; }

        [XmlAttribute("utcNow")]
        public string UtcNowString { get; set; }

        public static bool AreEqual(ZoneGroupsResponse response1, ZoneGroupsResponse response2)
        {
            if (response1 == null || response2 == null)
                return response1 == null && response2 == null;

            // Two null lists count as equal, while one null list or differing counts does not.
            // Groups are then compared pairwise by index, so the same groups in a different order
            // count as different.
            if (response1.ZoneGroups == null && response2.ZoneGroups == null)
                return true;

            if (response1.ZoneGroups == null
                || response2.ZoneGroups == null
                || response1.ZoneGroups.Count != response2.ZoneGroups.Count)
            {
                return false;
            }
            for (int i = 0; i < response1.ZoneGroups.Count; i++)
            {
                if (!MMSZoneGroup.AreEqual(response1.ZoneGroups[i], response2.ZoneGroups[i]))
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Never returns null. A missing or unparsable utcNow falls back to DateTime.UtcNow.
        /// </summary>
        public DateTime? GetUtcNow()
        {
            // TryParse uses the current culture. If the string is empty or cannot be read, the
            // current UTC clock time is used instead, so the result always holds a value.
            if (string.IsNullOrEmpty(UtcNowString) || !DateTime.TryParse(UtcNowString, out DateTime result))
                result = DateTime.UtcNow;

            return result;
        }
    }


}
