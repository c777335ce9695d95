/*
 * Maps an XML Albums reply: the total, start and more paging attributes, plus one MMSAlbum per
 * Album element. Items exposes the same list untyped, so callers can handle it through
 * IItemsResponse.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Serialization;
using CymeVel.MMS.Interfaces;

namespace CymeVel.MMS.Models
{
    /// <summary>
    /// Serializable represenation of "Items" response
    /// </summary>
    [XmlRoot("Albums")]
    public class AlbumsResponse : IItemsResponse
    {
        [XmlAttribute("total")]
        public int Total { get; set; }
        [XmlAttribute("start")]
        public int Start { get; set; }
        [XmlAttribute("more")]
        public bool More { get; set; }
        [XmlElement("Album")]
        public List<MMSAlbum> Albums { get; set; }

        /// <summary>
        /// Returns the Albums list itself, so Items is null whenever Albums is.
        /// </summary>
        [XmlIgnore]
        public IEnumerable Items => Albums;
    }
}
