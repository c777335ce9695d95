/*
 * XML model of one chunk of a now-playing list: songs from Title elements, with total, start and
 * more paging attributes.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace CymeVel.MMS.Models
{
    [XmlRoot("NowPlaying")]
    public class NowPlayingResponse
    {
        [XmlAttribute("total")]
        public int Total { get; set; }

        [XmlAttribute("start")]
        public int Start { get; set; }

        [XmlAttribute("more")]
        public bool HasMore { get; set; }

        /// <summary>
        /// Not part of the XML; the serializer leaves it at its default and other code sets it.
        /// </summary>
        [XmlIgnore]
        public int CurrentChunkCount { get; set; }

        [XmlIgnore]
        public bool RefreshAfterEdit { get; set; }

        [XmlElement("Title")]
        public List<MMSSong> Songs { get; set; }
    }
}
