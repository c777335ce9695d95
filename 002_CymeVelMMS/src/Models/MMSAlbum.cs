/*
 * Album entry that adds album and artist attributes to the guid, name and art fields it inherits
 * from MMSItem.
 */
using System.Xml.Serialization;

namespace CymeVel.MMS.Models
{
    public class MMSAlbum : MMSItem
    {
        [XmlAttribute("album")]
        public string Album { get; set; }
        [XmlAttribute("artist")]
        public string Artist { get; set; }
        /// <summary>
        /// With no XML attribute mapping, XmlSerializer treats Year as a child element named Year
        /// rather than an attribute.
        /// </summary>
        public int Year { get; set; }
    }
}
