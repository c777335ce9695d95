/*
 * Service description read from attributes. Each ServiceAccountInfo child element is mapped to an
 * MMSServiceAccountInfoGrouped, which adds an isAssigned flag to MMSItem's fields. The bool and
 * Guid attributes must parse or deserialization fails.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace CymeVel.MMS.Models
{
    public class MMSService
    {
        [XmlAttribute("id")]
        public Guid Guid { get; set; }
        [XmlAttribute("name")]
        public string Name { get; set; }
        [XmlAttribute("caption")]
        public string Caption { get; set; }
        [XmlAttribute("actiontext")]
        public string ActionText { get; set; }
        [XmlAttribute("source")]
        public string Source { get; set; }
        [XmlAttribute("isSearchable")]
        public bool IsSearchable { get; set; }
        [XmlAttribute("enabled")]
        public bool Enabled { get; set; }
        [XmlAttribute("allowExtraAccount")]
        public bool AllowExtraAccount { get; set; }
        /// <summary>
        /// These children repeat directly under the service element, with no wrapper.
        /// </summary>
        [XmlElement("ServiceAccountInfo")]
        public List<MMSServiceAccountInfoGrouped> Accounts { get; set; }
    }
}
