/*
 * Account entry that names its service both by text and by Guid and adds a searchable flag, on top
 * of MMSItem.
 */
using System;
using System.Xml.Serialization;

namespace CymeVel.MMS.Models
{
    public class MMSServiceAccountInfo : MMSItem
    {
        [XmlAttribute("service")]
        public string ServiceName { get; set; }
        [XmlAttribute("serviceGuid")]
        public Guid ServiceGuid { get; set; }
        [XmlAttribute("isSearchable")]
        public bool IsSearchable { get; set; }
    }
}
