/*
 * Favorite entry that adds action and artist attributes to MMSItem's guid, name and art fields.
 */
using System;
using System.Xml.Serialization;

namespace CymeVel.MMS.Models
{
    public class MMSFavorite : MMSItem
    {
        [XmlAttribute("action")]
        public string Action { get; set; }
        [XmlAttribute("artist")]
        public string Artist { get; set; }
    }
}
