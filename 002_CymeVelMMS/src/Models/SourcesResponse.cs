/*
 * XML model of a Sources reply listing its Source elements.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace CymeVel.MMS.Models
{
    [XmlRoot("Sources")]
    public class SourcesResponse
    {
        [XmlElement("Source")]
        public List<MMSSource> Sources { get; set; }
    }
}
