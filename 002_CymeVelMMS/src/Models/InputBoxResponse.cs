/*
 * Maps the attributes of an XML InputBox element into properties, including a numeric uniqueid
 * that TypeId reinterprets as an MMSUiEventId.
 */
using System;
using System.Xml.Serialization;

namespace CymeVel.MMS.Models
{
    [XmlRoot("InputBox")]
    public class InputBoxResponse
    {
        [XmlAttribute("guid")]
        public Guid Guid { get; set; }

        [XmlAttribute("caption")]
        public string Caption { get; set; }

        [XmlAttribute("message")]
        public string Message { get; set; }

        [XmlAttribute("messageShort")]
        public string MessageShort { get; set; }

        [XmlAttribute("timeout")]
        public int Timeout { get; set; }

        [XmlAttribute("protected")]
        public int Protected { get; set; }

        [XmlAttribute("uniqueid")]
        public int UniqueId { get; set; }

        /// <summary>
        /// A plain cast with no range check, so a number that has no named MMSUiEventId member
        /// still passes through.
        /// </summary>
        [XmlIgnore]
        public MMSUiEventId TypeId => (MMSUiEventId) UniqueId;

        [XmlAttribute("action")]
        public string Action { get; set; }
    }
}
