/*
 * XML model of a paged playlists reply with total, start and more attributes. Items returns the
 * same Playlist list for IItemsResponse and is skipped by the serializer.
 */
using System.Collections;
using System.Collections.Generic;
using System.Xml.Serialization;

using CymeVel.MMS.Interfaces;

namespace CymeVel.MMS.Models
{
    [XmlRoot("Playlists")]
    public class PlaylistsResponse : IItemsResponse
    {
        [XmlAttribute("total")]
        public int Total { get; set; }

        [XmlAttribute("start")]
        public int Start { get; set; }

        [XmlAttribute("more")]
        public bool More { get; set; }

        [XmlElement("Playlist")]
        public List<MMSPlaylist> Playlists { get; set; }

        [XmlIgnore]
        public IEnumerable Items { get { return Playlists; } }
    }
}
