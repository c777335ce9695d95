/*
 * Property change that also carries an event type, an MRAD flag and an Id.
 */
using CymeVel.MMS.Enums;

namespace CymeVel.MMS.Models
{
    public class MMSEvent : MMSPropertyChanged
    {
        public MMSEventType Type { get; set; }
        public bool MRAD { get; set; }
        public string Id { get; set; }
    }
}
