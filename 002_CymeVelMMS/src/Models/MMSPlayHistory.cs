using System;
using System.Xml.Serialization;

namespace CymeVel.MMS.Models
{
    /// <summary>
    /// One play history entry; what Meta1 to Meta4 hold depends on the content kind, as listed per
    /// field.
    /// </summary>
    public class MMSPlayHistory
    {
        [XmlAttribute("Id")]
        public Guid Id { get; set; }
        [XmlAttribute("ContentGuid")]
        public Guid ContentGuid { get; set; }
        /// <summary>
        /// Radio Stream
        /// Movie Film Name
        /// Audiobook Name
        /// Podcast Name
        /// </summary>
        [XmlAttribute("Meta1")]
        public string Meta1 { get; set; }
        /// <summary>
        /// Song Name
        /// Movie/Film Genre
        /// Author
        /// Genre
        /// </summary>
        [XmlAttribute("Meta2")]
        public string Meta2 { get; set; }
        /// <summary>
        /// Song album name
        /// Play Duration
        /// Play Duration
        /// Duration
        /// </summary>
        [XmlAttribute("Meta3")]
        public string Meta3 { get; set; }
        /// <summary>
        /// Song Artist name
        /// Genre
        /// Narrator
        /// </summary>
        [XmlAttribute("Meta4")]
        public string Meta4 { get; set; }
        /// <summary>
        /// Guid.Empty when the entry has no art.
        /// </summary>
        [XmlAttribute("artGuid")]
        public Guid ArtGuid { get; set; }
    }
}
