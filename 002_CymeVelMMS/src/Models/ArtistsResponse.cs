/*
 * Maps an XML Artists reply: the total, start and more paging attributes, plus one MMSArtist per
 * Artist element. Items exposes the same list untyped, so callers can handle it through
 * IItemsResponse.
 */
using System.Collections;
using System.Collections.Generic;
using System.Xml.Serialization;
using CymeVel.MMS.Interfaces;

namespace CymeVel.MMS.Models
{
    /// <summary>
    /// Serializable represenation of "Items" response
    /// </summary>
    [XmlRoot("Artists")]
    public class ArtistsResponse : IItemsResponse
    {
        [XmlAttribute("total")]
        public int Total { get; set; }
        [XmlAttribute("start")]
        public int Start { get; set; }
        [XmlAttribute("more")]
        public bool More { get; set; }
        [XmlElement("Artist")]
        public List<MMSArtist> Artists { get; set; }

		/// <summary>
		/// Returns the Artists list itself, so Items is null whenever Artists is.
		/// </summary>
		[XmlIgnore]
		public IEnumerable Items => Artists;
    }
}
