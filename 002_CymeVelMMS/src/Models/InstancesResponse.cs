/*
 * Maps an XML Instances element to one MMSInstance per Instance child.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using Xamarin.Forms.Internals;

namespace CymeVel.MMS.Models
{
    [XmlRoot("Instances")]
    public class InstancesResponse
    {
        [XmlElement("Instance")]
        public List<MMSInstance> Instances { get; set; }
    }
}
