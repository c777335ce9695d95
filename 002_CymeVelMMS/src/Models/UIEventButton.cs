/*
 * Button kinds plus a button model with text and action attributes. ButtonType values serialize as
 * numeric strings, so XML "3" reads as Play and "-1" as Undefined. Any other text makes
 * XmlSerializer fail.
 */
using System;
using System.Xml.Serialization;

namespace CymeVel.MMS.Models
{
    public enum ButtonType
    {
        [XmlEnum("-1")]
        Undefined = -1,
        [XmlEnum("0")]
        Off = 0,
        [XmlEnum("1")]
        Add = 1,
        [XmlEnum("2")]
        Delete = 2,
        [XmlEnum("3")]
        Play = 3,
        [XmlEnum("4")]
        Power = 4,
        [XmlEnum("5")]
        PowerOn = 5,
        [XmlEnum("6")]
        Edit = 6,
        [XmlEnum("7")]
        AllTracks = 7,
        [XmlEnum("8")]
        ShuffleAll = 8,
    }

    public class UiEventButton
    {
        [XmlAttribute("text")]
        public string Text { get; set; }

        [XmlAttribute("action")]
        public string Action { get; set; }
    }
}
