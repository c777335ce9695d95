/*
 * Song entry whose duration arrives as text: setting DurationString stores that text and, when
 * TimeSpan.TryParse accepts it, also updates Duration.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;

namespace CymeVel.MMS.Models
{
    public class MMSSong : MMSItem
    {
        string _durationString;

        [XmlAttribute("npIndex")]
        public int Index { get; set; }
        [XmlAttribute("album")]
        public string Album { get; set; }
        [XmlAttribute("artist")]
        public string Artist { get; set; }
        [XmlAttribute("duration")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public string DurationString 
        {
            get => _durationString;
            set 
            {
                _durationString = value;

                // A failed parse leaves Duration at its previous value rather than resetting it.
                // Example: "3:25" parses as 3 hours 25 minutes, while "00:03:25" gives 3 minutes
                // 25 seconds.
                if(TimeSpan.TryParse(value, out TimeSpan result))
                {
                    Duration = result;
                }
                
            } 
        }
        public TimeSpan Duration { get; set; }
    }
}
