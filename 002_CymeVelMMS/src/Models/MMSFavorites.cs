/*
 * Two XmlSerializer root types with the same shape. They differ only in the root element name they
 * accept, Favorites or FavoritesByType, because XmlSerializer checks the root name against
 * XmlRoot. Each one reads the total, start and more attributes and a list of Favorite children as
 * MMSFavorite entries.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace CymeVel.MMS.Models
{
    [XmlRoot("Favorites")]
    public class MMSFavorites
    {
        [XmlAttribute("total")]
        public int Total { get; set; }
        [XmlAttribute("start")]
        public int Start { get; set; }
        [XmlAttribute("more")]
        public bool More { get; set; }
        [XmlElement("Favorite")]
        public List<MMSFavorite> Favorites { get; set; }
    }

    [XmlRoot("FavoritesByType")]
    public class MMSFavoritesByType
    {
        [XmlAttribute("total")]
        public int Total { get; set; }
        [XmlAttribute("start")]
        public int Start { get; set; }
        [XmlAttribute("more")]
        public bool More { get; set; }
        [XmlElement("Favorite")]
        public List<MMSFavorite> Favorites { get; set; }
    }
}
