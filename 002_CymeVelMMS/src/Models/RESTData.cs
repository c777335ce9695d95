/*
 * JSON model, read with Newtonsoft.Json, of a REST payload holding an events array of name and
 * value string pairs.
 */
using System.Collections.Generic;

using Newtonsoft.Json;

namespace CymeVel.MMS.Models
{
    public class RESTData
    {
        [JsonProperty("events")]
        public List<RESTEvent> Events { get; set; }
    }

    public class RESTEvent
    {
        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("value")]
        public string Value { get; set; }
    }
}
