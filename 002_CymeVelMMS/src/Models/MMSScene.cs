/*
 * Scene entry that adds a linked favorite and a list of per-zone settings to MMSItem. The zones
 * are read from a wrapper element named zones whose children are named zone, matching the XmlType
 * on MMSSceneZone; volume must be integer text.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace CymeVel.MMS.Models
{
    public class MMSScene : MMSItem
    {
        [XmlAttribute("favoriteId")]
        public Guid FavoriteGuid { get; set; }
        [XmlAttribute("favoriteName")]
        public string FavoriteName { get; set; }
        [XmlArray("zones")]
        public List<MMSSceneZone> Zones { get; set; }
    }

    [XmlType("zone")]
    public class MMSSceneZone
    {
        [XmlAttribute("zone")]
        public string ZoneId { get; set; }
        [XmlAttribute("name")]
        public string Name { get; set; }
        [XmlAttribute("volume")]
        public int Volume { get; set; }
        [XmlAttribute("powerState")]
        public string PowerState { get; set; }
    }
}
