/*
 * XML model of a paged schedule list, where TriggerInfo elements become MMSSchedule entries
 * alongside total, start and more attributes.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace CymeVel.MMS.Models
{
    [XmlRoot("Schedules")]
    public class ScheduleResponse
    {
        [XmlAttribute("total")]
        public int Total { get; set; }

        [XmlAttribute("start")]
        public int Start { get; set; }

        [XmlAttribute("more")]
        public bool More { get; set; }

        [XmlElement("TriggerInfo")]
        public List<MMSSchedule> Schedules { get; set; }
    }
}
