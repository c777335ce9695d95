/*
 * Playlist entry whose count attribute is stored as Songs.
 */
using System.Xml.Serialization;

namespace CymeVel.MMS.Models
{
    public class MMSPlaylist : MMSItem
    {
        [XmlAttribute("count")]
        public int Songs { get; set; }
    }
}
