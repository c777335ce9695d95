/*
 * Instance entry that extends MMSItem with a display name, four metadata strings from m1 to m4, an
 * art URI, a fully qualified name and a gain mode. All of these are kept as raw attribute text
 * with no parsing.
 */
using System.Xml.Serialization;

namespace CymeVel.MMS.Models
{
    public class MMSInstance : MMSItem
    {
        [XmlAttribute("friendlyName")]
        public string DisplayName { get; set; }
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
        [XmlAttribute("fqn")]
        public string FullyQualifiedName { get; set; }
        [XmlAttribute("gainMode")]
        public string GainMode { get; set; }
    }
}
