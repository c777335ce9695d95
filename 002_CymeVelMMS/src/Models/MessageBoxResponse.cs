/*
 * Maps an XML MessageBox element. It has the same attributes as an input box, plus one
 * UiEventButton per Button child.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace CymeVel.MMS.Models
{
    [XmlRoot("MessageBox")]
    public class MessageBoxResponse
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
        public MMSUiEventId TypeId => (MMSUiEventId)UniqueId;

        [XmlElement("Button")]
        public List<UiEventButton> Buttons { get; set; }

    }
}
