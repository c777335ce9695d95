/*
 * Zone state read from XML attributes, with integer group flags exposed as bools and a member list
 * kept outside the XML. AreEqual compares two zones on identity, source, name, metadata and art
 * only.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace CymeVel.MMS.Models
{
    public class MMSZone
    {
        /// <summary>
        /// Backing list, created the first time GroupMembers is read.
        /// </summary>
        List<Guid> groupMembers;
        [XmlAttribute("guid")]
        public Guid Guid { get; set; }
        [XmlAttribute("name")]
        public string Name { get; set; }
        [XmlAttribute("id")]
        public string Id { get; set; }
        [XmlAttribute("isOn")]
        public string IsOn { get; set; }
        [XmlAttribute("m1")]
        public string Metadata1 { get; set; }
        [XmlAttribute("m2")]
        public string Metadata2 { get; set; }
        [XmlAttribute("m3")]
        public string Metadata3 { get; set; }
        [XmlAttribute("m4")]
        public string Metadata4 { get; set; }
        [XmlAttribute("mArt")]
        public string ArtUri { get; set; }
        [XmlAttribute("sId")]
        public string SourceId { get; set; }
        [XmlAttribute("sGuid")]
        public Guid SourceGuid { get; set; }
        [XmlAttribute("gId")]
        public Guid GroupGuid { get; set; }
        /// <summary>
        /// True only when gPwr reads exactly 1; any other integer, such as 2, gives false.
        /// </summary>
        [XmlIgnore]
        public bool GroupForPower { get => _groupForPower == 1; }
        /// <summary>
        /// Raw gPwr value behind the read-only GroupForPower.
        /// </summary>
        [XmlAttribute("gPwr")]
        public int _groupForPower { get; set; }
        /// <summary>
        /// Same rule as GroupForPower, using gVol.
        /// </summary>
        [XmlIgnore]
        public bool GroupForVolume { get => _groupForVolume == 1; }
        [XmlAttribute("gVol")]
        public int _groupForVolume { get; set; }
        /// <summary>
        /// Same rule as GroupForPower, using gSrc.
        /// </summary>
        [XmlIgnore]
        public bool GroupForSource { get => _groupForSource == 1; }
        [XmlAttribute("gSrc")]
        public int _groupForSource { get; set; }
        [XmlAttribute("gName")]
        public string GroupName { get; set; }

        /// <summary>
        /// XmlSerializer ignores this property, so it is filled only in code. The getter never
        /// returns null, because a null list, whether initial or assigned, is replaced by a new
        /// empty one on the next read.
        /// </summary>
        [XmlIgnore]
        public List<Guid> GroupMembers
        {
            get
            {
                if (groupMembers == null)
                {
                    groupMembers = new List<Guid>();
                }

                return groupMembers;
            }
            set
            {
                groupMembers = value;
            }
        }

        /// <summary>
        /// Two nulls compare equal, and a single null compares unequal. Strings are compared by
        /// exact, case-sensitive value. Id, IsOn, the group fields and GroupMembers are not
        /// compared, so zones that differ only in power state or grouping count as equal.
        /// </summary>
        public static bool AreEqual(MMSZone zone1, MMSZone zone2)
        {
            if (zone1 == null || zone2 == null)
            {
                return zone1 == null && zone2 == null;
            }

            if (zone1.Guid != zone2.Guid
            || zone1.SourceId != zone2.SourceId
            || zone1.SourceGuid != zone2.SourceGuid
            || zone1.Name != zone2.Name
            || zone1.Metadata1 != zone2.Metadata1
            || zone1.Metadata2 != zone2.Metadata2
            || zone1.Metadata3 != zone2.Metadata3
            || zone1.Metadata4 != zone2.Metadata4
            || zone1.ArtUri != zone2.ArtUri)
            {
                return false;
            }

            return true;
        }
    }
}
