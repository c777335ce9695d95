/*
 * User whose identity is its Guid: Equals and GetHashCode look only at Guid, so two users with
 * different names compare equal. ToString returns Name for display. The Guid is written as id in
 * JSON and as guid in XML.
 */
using System;
using System.Xml.Serialization;
using Newtonsoft.Json;

namespace CymeVel.MMS.Models
{
    public class MMSUser
    {
        [JsonProperty("id")]
        [XmlAttribute("guid")]
        public Guid Guid { get; set; }
        [XmlAttribute("name")]
        public string Name { get; set; }

        public override bool Equals(object obj)
        {
            if(obj == null)
            {
                return false;
            }

            if (!(obj is MMSUser))
            {
                return false;
            }

            return Guid.Equals(((MMSUser)obj).Guid);
        }

        public override int GetHashCode()
        {
            return this.Guid.GetHashCode();
        }

        public override string ToString()
        {
            return this.Name;
        }
    }
}
