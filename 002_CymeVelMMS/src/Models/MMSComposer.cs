/*
 * Composer entry that adds an album count, read from cntAlbums, to MMSItem.
 */
using System.Xml.Serialization;

namespace CymeVel.MMS.Models
{
    public class MMSComposer : MMSItem
    {
        [XmlAttribute("cntAlbums")]
        public int TotalAlbums { get; set; }
    }
}
