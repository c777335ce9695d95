/*
 * One shape for several kinds of pick item. Each kind fills only the attributes marked for it, and
 * absent attributes stay at their defaults; button must match a ButtonType member and
 * singleInputBox must be integer text.
 */
using System;
using System.Xml.Serialization;

namespace CymeVel.MMS.Models
{
    public class MMSPickItem : MMSItem
    {
        // Artist
        [XmlAttribute("hasChildren")]
        public bool HasChildren { get; set; }

        // PlayListRadioButtons
        [XmlAttribute("button")]
        public ButtonType Button { get; set; }

        // Activity
        [XmlAttribute("action")]
        public string Action { get; set; }
        // Activity
        [XmlAttribute("singleInputBox")]
        public int InputBox { get; set; }
        // Activity
        [XmlAttribute("subtitle")]
        public string Subtitle { get; set; }
        // Service
        [XmlAttribute("service")]
        public string Service { get; set; }
        /// <summary>
        /// Not marked for any one kind; it is read from the playable attribute as an XML boolean.
        /// </summary>
        [XmlAttribute("playable")]
        public bool Playable {get;set;}
    }
}
