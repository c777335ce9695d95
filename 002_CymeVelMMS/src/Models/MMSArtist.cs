/*
 * Artist entry that adds an album count and a searchable flag, both read from XML attributes, to
 * MMSItem's fields.
 */
using System.Xml.Serialization;

namespace CymeVel.MMS.Models
{
    public class MMSArtist : MMSItem
    {
        [XmlAttribute("cntAlbums")]
        public int TotalAlbums { get; set; }
        [XmlAttribute("isSearchable")]
        public bool IsSearchable { get; set; }
    }
}
