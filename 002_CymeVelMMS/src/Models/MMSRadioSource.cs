/*
 * Radio source entry that adds a source string and a searchable flag to MMSItem.
 */
using System.Xml.Serialization;

namespace CymeVel.MMS.Models
{
    public class MMSRadioSource : MMSItem
    {
        [XmlAttribute("source")]
        public string Source { get; set; }
        [XmlAttribute("isSearchable")]
        public bool IsSearchable { get; set; }
    }
}
