/*
 * XML model of a zone inside a zone group. Its on and mute flags travel as attribute strings and
 * are converted to booleans. AreEqual compares identity fields only.
 */
using System;
using System.Xml;
using System.Xml.Serialization;

namespace CymeVel.MMS.Models
{
    [XmlType("zone")]
    public class MMSZoneGroupZone
    {
        [XmlAttribute("guid")]
        public Guid Guid { get; set; }

        [XmlAttribute("name")]
        public string Name { get; set; }

        [XmlAttribute("id")]
        public string Id { get; set; }

        [XmlIgnore]
        public bool IsOn { get; set; }

        /// <summary>
        /// Writes "1" or "0". Reading goes through XmlConvert.ToBoolean, which accepts "1", "0",
        /// "true" or "false" after trimming and throws on anything else, which fails
        /// deserialization. IsMuteSerialize follows the same rules.
        /// </summary>
        [XmlAttribute("on")]
        public string IsOnSerialize
        {
            get
            {
                return IsOn ? "1" : "0";
            }
            set
            {
                IsOn = XmlConvert.ToBoolean(value);
            }
        }

        [XmlIgnore]
        public bool IsMute { get; set; }

        [XmlAttribute("mute")]
        public string IsMuteSerialize
        {
            get
            {
                return IsMute ? "1" : "0";
            }
            set
            {
                IsMute = XmlConvert.ToBoolean(value);
            }
        }

        [XmlAttribute("volume")]
        public int Volume { get; set; }

        public static bool AreEqual(MMSZoneGroupZone zgz1, MMSZoneGroupZone zgz2)
        {
            if (zgz1 == null || zgz2 == null)
                return zgz1 == null && zgz2 == null;

            // IsOn, IsMute and Volume are left out, so zones that differ only in those values
            // count as equal.
            return zgz1.Guid == zgz2.Guid 
                    && zgz1.Name == zgz2.Name 
                    && zgz1.Id == zgz2.Id;
        }
    }
}
