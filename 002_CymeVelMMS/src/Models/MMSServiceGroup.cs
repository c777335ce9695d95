/*
 * Service group read from attributes, with its PickItem children mapped to MMSPickItem. It has the
 * same source, caption, action text and searchable fields as MMSService but lists pick items
 * instead of accounts.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace CymeVel.MMS.Models
{
    public class MMSServiceGroup
    {
        [XmlAttribute("id")]
        public Guid Guid { get; set; }
        [XmlAttribute("name")]
        public string Name { get; set; }
        [XmlAttribute("source")]
        public string Source { get; set; }
        [XmlAttribute("caption")]
        public string Caption { get; set; }
        [XmlAttribute("actiontext")]
        public string ActionText { get; set; }
        [XmlAttribute("isSearchable")]
        public bool IsSearchable { get; set; }
        [XmlElement("PickItem")]
        public List<MMSPickItem> Items { get; set; }
    }
}
