/*
 * A property name with its new and old values, all as strings; MMSEvent builds on it.
 */
namespace CymeVel.MMS.Models
{
    public class MMSPropertyChanged
    {
        public string Property { get; set; }
        public string Value { get; set; }
        public string OldValue { get; set; }
    }
}
