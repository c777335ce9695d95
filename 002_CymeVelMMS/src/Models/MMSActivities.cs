/*
 * Maps an Activities XML document onto objects for XmlSerializer. The root's attributes become
 * scalar properties, each ActivityGroup child becomes an MMSActivityGroup, and each ActivityAction
 * inside a group becomes an MMSPickItem, so one deserialize call yields the whole two-level tree.
 * Text in bool, int and Guid attributes must parse as those types or deserialization fails.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace CymeVel.MMS.Models
{
    [XmlRoot("Activities")]
    public class MMSActivities
    {
        [XmlAttribute("total")]
        public int Total { get; set; }
        [XmlAttribute("start")]
        public int Start { get; set; }
        [XmlAttribute("more")]
        public bool HasMore { get; set; }
        [XmlAttribute("art")]
        public bool Art { get; set; }
        [XmlAttribute("alpha")]
        public bool Alpha { get; set; }
        [XmlAttribute("displayAs")]
        public string DisplayAs { get; set; }
        [XmlAttribute("name")]
        public string Name { get; set; }
        [XmlAttribute("subtitle")]
        public string Subtitle { get; set; }
        [XmlAttribute("caption")]
        public string Caption { get; set; }
        /// <summary>
        /// Repeated ActivityGroup elements sit directly under the root, with no wrapper element.
        /// </summary>
        [XmlElement("ActivityGroup")]
        public List<MMSActivityGroup> ActivityGroups { get; set; }
    }

    public class MMSActivityGroup
    {
        [XmlAttribute("Id")]
        public Guid Id { get; set; }
        [XmlAttribute("name")]
        public string Name { get; set; }
        [XmlAttribute("caption")]
        public string Caption { get; set; }
        [XmlAttribute("isSearchable")]
        public bool IsSearchable { get; set; }
        [XmlElement("ActivityAction")]
        public List<MMSPickItem> Activities { get; set; }
    }
}
