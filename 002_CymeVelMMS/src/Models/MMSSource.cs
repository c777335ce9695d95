/*
 * Source entry whose smart and next attributes are integers, exposed as bools through IsSmart and
 * IsNext.
 */
using System.Xml.Serialization;

namespace CymeVel.MMS.Models
{
    public class MMSSource: MMSItem
    {
        [XmlAttribute("fqn")]
        public string FullyQualifiedName { get; set; }
        [XmlAttribute("iconId")]
        public string Icon { get; set; }
        [XmlAttribute("smart")]
        public int Smart { get; set; }
        [XmlAttribute("next")]
        public int Next { get; set; }
        /// <summary>
        /// True only for exactly 1, so a value of 2 reads as false; setting it writes 1 or 0.
        /// </summary>
        [XmlIgnore]
        public bool IsSmart { get=> Smart == 1; set=>Smart = value? 1: 0; }
        [XmlIgnore]
        public bool IsNext { get => Next == 1; set => Next = value ? 1 : 0; }
    }
}
