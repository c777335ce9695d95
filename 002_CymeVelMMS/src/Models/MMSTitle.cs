/*
 * Title entry: a song with an album Guid, where the track attribute maps onto the inherited Index.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;

namespace CymeVel.MMS.Models
{
    public class MMSTitle : MMSSong
    {
        [XmlAttribute("albumGuid")]
        public Guid AlbumGuid { get; set; }
        /// <summary>
        /// Shares storage with npIndex, so serializing writes the same number under both
        /// attributes.
        /// </summary>
        [XmlAttribute("track")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public int Track { get => Index; set=> Index = value; }
    }
}
