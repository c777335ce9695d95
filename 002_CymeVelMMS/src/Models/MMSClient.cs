/*
 * Plain client description with no serialization attributes, so any serializer uses the property
 * names as they are; Longitude and Latitude are doubles.
 */
using System;

namespace CymeVel.MMS.Models
{
    public class MMSClient
    {
        public Guid Guid { get; set; }
        public string Branding { get; set; }
        public string Name { get; set; }
        public string Type { get; set; }
        public string Version { get; set; }
        public string OSVersion { get; set; }
        public string Culture { get; set; }
        public double Longitude { get; set; }
        public double Latitude { get; set; }
    }
}
