/*
 * Maps an XML Genres reply: the total, start and more paging attributes, plus one plain MMSItem
 * per Genre element. Items exposes the same list untyped, so callers can handle it through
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
    /// Serializable represenation of MMS Genres response
    /// </summary>
    [XmlRoot("Genres")]
    public class GenresResponse : IItemsResponse
    {
        [XmlAttribute("total")]
        public int Total { get; set; }
        [XmlAttribute("start")]
        public int Start { get; set; }
        [XmlAttribute("more")]
        public bool More { get; set; }
        [XmlElement("Genre")]
        public List<MMSItem> Genres { get; set; }

		/// <summary>
		/// Returns the Genres list itself, so Items is null whenever Genres is.
		/// </summary>
		[XmlIgnore]
		public IEnumerable Items => Genres;

    }
}
