/*
 * XML model listing RadioSource elements, exposed as StreamingServices.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace CymeVel.MMS.Models
{
    [XmlRoot("RadioSources")]
    public class RadioSourcesResponse
    {
        [XmlElement("RadioSource")]
        public List<MMSRadioSource> StreamingServices { get; set; }
    }
}
