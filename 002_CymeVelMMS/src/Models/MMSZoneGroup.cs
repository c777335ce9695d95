/*
 * XML model of a zone group: its identity, four metadata strings, art URI and end time, plus
 * volume-group and source-group zone lists and the sources it offers. Helpers derive a display
 * area name, whether any zone is on, the parsed end time and the next source. AreEqual compares
 * two groups field by field, then zone by zone.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;

using CymeVel.MMS.Extensions;

namespace CymeVel.MMS.Models
{
    public class MMSZoneGroup
    {
        [XmlAttribute("guid")]
        public Guid Guid { get; set; }

        [XmlAttribute("sId")]
        public string SId { get; set; }    // Volume Group

        [XmlAttribute("sGuid")]
        public string SGuid { get; set; }  // Source Group

        [XmlAttribute("name")]
        public string Name { get; set; }

        [XmlAttribute("m1")]
        public string MetaData1 { get; set; }

        [XmlAttribute("m2")]
        public string MetaData2 { get; set; }

        [XmlAttribute("m3")]
        public string MetaData3 { get; set; }

        [XmlAttribute("m4")]
        public string MetaData4 { get; set; }

        [XmlAttribute("mArt")]
        public string ArtUri { get; set; }

        [XmlAttribute("endTime")]
        public string EndTimeString { get; set; }

        [XmlArray("vol")]
        public List<MMSZoneGroupZone> VolumeGroup { get; set; }

        [XmlArray("src")]
        public List<MMSZoneGroupZone> SourceGroup { get; set; }

        [XmlArray("Sources")]
        [XmlArrayItem("Source")]
        public List<MMSSource> Sources { get; set; }

        /// <summary>
        /// True only when Sources is non-null and some source has IsNext set; a null Sources gives
        /// false.
        /// </summary>
        public bool IsASourceAvailable => Sources?.Exists(s => s.IsNext) ?? false;

        /// <summary>
        /// Fully qualified name of the first source flagged IsNext. It is an empty string when no
        /// source is flagged or Sources is null.
        /// </summary>
        public string NextSourceId => Sources?.Find(s => s.IsNext)?.FullyQualifiedName ?? string.Empty;

        public static bool AreEqual(MMSZoneGroup group1, MMSZoneGroup group2)
        {
            // Two nulls count as equal; exactly one null does not.
            if (group1 == null || group2 == null)
                return group1 == null && group2 == null;

            // The negated OR continues only when every scalar field and both list counts match.
            // Count() behind ?. yields null for a null list, so a null list matches another null
            // list but differs from an empty one (null versus 0). Sources is not compared.
            if (!(group1.Guid != group2.Guid 
                    || group1.SId != group2.SId
                    || group1.SGuid != group2.SGuid
                    || group1.Name != group2.Name
                    || group1.MetaData1 != group2.MetaData1
                    || group1.MetaData2 != group2.MetaData2
                    || group1.MetaData3 != group2.MetaData3
                    || group1.MetaData4 != group2.MetaData4
                    || group1.ArtUri != group2.ArtUri
                    || group1.EndTimeString != group2.EndTimeString
                    || group1.VolumeGroup?.Count() != group2.VolumeGroup?.Count()
                    || group1.SourceGroup?.Count() != group2.SourceGroup?.Count()))
            {
                // The counts already match, so indexing group2 with group1's length stays in
                // range. Null lists on both sides skip the loop through ?? 0. Zones compare only
                // by guid, name and id, so changes to on, mute or volume alone leave the groups
                // equal.
                for (int i = 0; i < (group1.VolumeGroup?.Count ?? 0); i++)
                {
                    if (!MMSZoneGroupZone.AreEqual(group1.VolumeGroup[i], group2.VolumeGroup[i]))
                        return false;
                }
                for (int i = 0; i < (group1.SourceGroup?.Count ?? 0); i++)
                {
                    if (!MMSZoneGroupZone.AreEqual(group1.SourceGroup[i], group2.SourceGroup[i]))
                        return false;
                }
                return true;
            }

            return false;
        }

        public string GetAreaName()
        {
            if (SourceGroup != null)
            {
                // Joins the source-group zone names with ", ". For example, zones named Kitchen
                // and Patio give "Kitchen, Patio". A null SourceGroup yields an empty string.
                return string.Join(", ", SourceGroup.Select(x => x.Name));
            }

            return string.Empty;
        }

        public bool IsZoneEnabled()
        {
            // Requires SId, SGuid and SourceGroup to all be non-null, then checks whether at least
            // one zone is on. An empty SourceGroup gives false.
            if (SId != null && SGuid != null && SourceGroup != null)
            {
                return SourceGroup.Any(z => z.IsOn);
            }

            return false;
        }

        public DateTime? GetEndTime()
        {
            // DateTime.Parse uses the current culture. A null, empty or unparsable EndTimeString
            // throws, and the catch turns that into null.
            try
            {
                return DateTime.Parse(EndTimeString);
            }
            catch
            {
                return null;
            }
        }
    }
}
