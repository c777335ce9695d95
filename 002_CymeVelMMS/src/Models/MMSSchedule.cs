/*
 * Schedule record read from XML attributes. Apart from its three Guids and the enabled flag, every
 * field, including the times and results, stays as raw string text that callers must parse
 * themselves.
 */
using System;
using System.Xml.Serialization;

namespace CymeVel.MMS.Models
{
    public class MMSSchedule
    {
        /// <summary>
        /// guid and jobGuid are two distinct attributes, and both must be valid Guid text or
        /// deserialization fails.
        /// </summary>
        [XmlAttribute("guid")]
        public Guid Guid { get; set; }
        [XmlAttribute("jobGuid")]
        public Guid JobGuid { get; set; }
        [XmlAttribute("name")]
        public string Name { get; set; }
        [XmlAttribute("source")]
        public string Source { get; set; }
        [XmlAttribute("status")]
        public string Status { get; set; }
        [XmlAttribute("startResult")]
        public string StartResult { get; set; }
        [XmlAttribute("startExp")]
        public string StartExp { get; set; }
        [XmlAttribute("startDesc")]
        public string StartDesc { get; set; }
        /// <summary>
        /// Kept as text, so a caller that needs a time must parse it, and a malformed value only
        /// shows up at that point.
        /// </summary>
        [XmlAttribute("startDueUtc")]
        public string StartDueUtc { get; set; }
        [XmlAttribute("lastStartUtc")]
        public string LastStartUtc { get; set; }
        [XmlAttribute("stopResult")]
        public string StopResult { get; set; }
        [XmlAttribute("stopExp")]
        public string StopExp { get; set; }
        [XmlAttribute("stopDesc")]
        public string StopDesc { get; set; }
        /// <summary>
        /// The stop fields mirror the start fields one for one.
        /// </summary>
        [XmlAttribute("stopDueUtc")]
        public string StopDueUtc { get; set; }
        [XmlAttribute("lastStopUtc")]
        public string LastStopUtc { get; set; }
        // 2019-08-13T16:15:18.9800646Z
        [XmlAttribute("jobStartData")]
        public string JobStartData { get; set; }
        /// <summary>
        /// Stored as text, like jobStartData.
        /// </summary>
        [XmlAttribute("jobStopData")]
        public string JobStopData { get; set; }
        [XmlAttribute("sceneName")]
        public string SceneName { get; set; }
        [XmlAttribute("sceneGuid")]
        public Guid SceneGuid { get; set; }
        /// <summary>
        /// Must be XML boolean text, such as true or 1.
        /// </summary>
        [XmlAttribute("enabled")]
        public bool Enabled { get; set; }
    }
}
