/*
 * XML model of a pick list of PickItem entries with total and sourceTop attributes, also usable
 * through IItemsResponse.
 */
using System.Collections;
using System.Collections.Generic;
using System.Xml.Serialization;

using CymeVel.MMS.Interfaces;

namespace CymeVel.MMS.Models
{
    [XmlRoot("PickList")]
    public class PickListResponse : IItemsResponse
    {
        [XmlElement("PickItem")]
        public List<MMSPickItem> Items { get; set; }

        /// <summary>
        /// Explicit implementation, so the typed list also serves as the untyped IItemsResponse
        /// view.
        /// </summary>
        [XmlIgnore]
        IEnumerable IItemsResponse.Items { get { return Items; } }

        [XmlAttribute("total")]
        public int Total { get; set; }

        [XmlAttribute("sourceTop")]
        public int SourceTop { get; set; }

        /// <summary>
        /// clearOnSelect arrives as an integer. ClearOnSelect is true only for 1, so a 2 reads as
        /// false, and setting it writes 1 or 0.
        /// </summary>
        [XmlAttribute("clearOnSelect")]
        public int _ClearOnSelect { get; set; }
        [XmlIgnore]
        public bool ClearOnSelect { get { return _ClearOnSelect == 1; } set { _ClearOnSelect = value ? 1 : 0; } }
    }
}
