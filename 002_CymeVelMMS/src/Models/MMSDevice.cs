/*
 * Describes a discovered device reached over TCP and keeps its address fields in step with its
 * URL. Assigning URL parses the host into IpAddress and the port into Port, and the full
 * constructor builds that URL from its parts, so one assignment fills all three. Equality and
 * hashing use only Guid, ReasonCode and Description, so instances that differ in address, port,
 * distance or users count as the same device. Newtonsoft.Json writes Guid as mmsGuid and skips
 * UPnPUrl.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace CymeVel.MMS.Models
{
    public class MMSDevice : IEquatable<MMSDevice>
    {
        /// <summary>
        /// The placeholders are, in order: host, port, client Guid and device Guid.
        /// </summary>
        const string TcpAddressFormat = "tcp://{0}:{1}/?clientGuid={2}&mmsGuid={3}";

        const int InvalidPort = -1;

        /// <summary>
        /// Backing store for URL; write it only through the setter so that IpAddress and Port get
        /// reparsed.
        /// </summary>
        string _url;

        public MMSDevice()
        {

        }

        public MMSDevice(DiscoveryType discoveryType, Guid guid, Guid clientGuid, string description, string ipAddress, int port)
        {
            ReasonCode = discoveryType;
            Description = description;
            Guid = guid;
            IpAddress = ipAddress;
            URL = string.Format(TcpAddressFormat, ipAddress, port, clientGuid, Guid);
        }

        [JsonProperty("mmsGuid")]
        public Guid Guid { get; set; }
        public DiscoveryType ReasonCode { get; set; }
        public string Description { get; set; }
        /// <summary>
        /// Appends the address in parentheses unless Description already contains it. Description
        /// "Kitchen" with IpAddress "h" gives "Kitchen (h)", while "Kitchen h" is returned
        /// unchanged.
        /// </summary>
        public string FullDescription => !string.IsNullOrWhiteSpace(Description) && Description.Contains(IpAddress) ? Description : string.Format("{0} ({1})", Description, IpAddress);

        public string URL
        {
            get => _url;
            set
            {
                // Parsing happens only on a change, so assigning the same string again leaves in
                // place any IpAddress or Port set directly since the last parse.
                if (_url != value)
                {
                    _url = value;

                    ParseUrl(_url);
                }
            }
        }

        /// <summary>
        /// Null when IpAddress is blank, which includes the empty address left by a failed parse.
        /// </summary>
        [JsonIgnore]
        public string UPnPUrl => string.IsNullOrWhiteSpace(IpAddress) ? null : $"http://{IpAddress}/upnp/devdesc/{Guid}.xml";
        public string IpAddress { get; set; }
        public int Port { get; set; }
        public double Distance { get; set; }
        public List<MMSUser> Users { get; set; }

        public override int GetHashCode()
        {
            // Built from the same three fields that Equals compares, so equal devices get equal
            // hashes.
            return new { Guid, ReasonCode, Description }.GetHashCode();
        }

        public bool Equals(MMSDevice other)
        {
            if (other == null)
            {
                return false;
            }

            return Guid == other.Guid && ReasonCode == other.ReasonCode && Description == other.Description;
        }

        /// <summary>
        /// Any exception from building the Uri, such as one caused by a null or malformed string,
        /// is swallowed and leaves an empty address and port -1.
        /// </summary>
        void ParseUrl(string url)
        {
            try
            {
                var uri = new Uri(url);
                IpAddress = uri.Host;
                Port = uri.Port;
            }
            catch
            {
                IpAddress = string.Empty;
                Port = InvalidPort;
            }
        }
    }
}
