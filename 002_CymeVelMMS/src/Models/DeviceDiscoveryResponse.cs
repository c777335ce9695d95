/*
 * Holds the result of device discovery. HasError is true exactly when ErrorMessage is non-empty,
 * so an empty string counts as no error.
 */
using System;
using System.Collections.Generic;

namespace CymeVel.MMS.Models
{
    public class DeviceDiscoveryResponse
    {
        public bool HasError => !string.IsNullOrEmpty(ErrorMessage);
        public string ErrorMessage { get; set; }
        public Guid ClientGuid { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public List<MMSDevice> Devices { get; set; }
        public bool IsLastConnectedFromDealerzone { get; set; }
    }
}
