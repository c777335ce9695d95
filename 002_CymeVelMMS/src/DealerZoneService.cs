/*
 * Sends this client's identity, location and connection kind as JSON to the portal's
 * device-discovery endpoint and returns the parsed reply. GetDevices builds the payload, posts it
 * through the injected web client, removes duplicate devices and logs a summary. GetUrl builds the
 * endpoint address from the fixed template.
 */
using Newtonsoft.Json;
using Plugin.Connectivity.Abstractions;
using Serilog;
using Serilog.MMS;
using System;
using System.Linq;
using System.Threading.Tasks;
using CymeVel.MMS.Interfaces;
using CymeVel.MMS.Models;

namespace CymeVel.MMS
{
    public class DealerZoneService : IDealerZoneService
    {
        private const string ApiAddress = "https://portal.example/api/{0}";
        private const string DeviceDiscoveryURL = "DeviceDiscovery";
        private const string WiFi = "WiFi";
        private const string Mobile = "Mobile";
        private ILogger _logger;
        private IWebClient _webClient;

        public DealerZoneService(ILogger logger, IWebClient webClient)
        {
            _logger = logger;
            _webClient = webClient;
        }

        public async Task<DeviceDiscoveryResponse> GetDevices(MMSClient client, ConnectionType connectionType, bool includeAll)
        {
            // Any connection type other than Cellular, including Other, is reported to the server
            // as WiFi.
            var data = JsonConvert.SerializeObject(new
            {
                ClientGuid = client.Guid,
                Name = client.Name,
                Type = client.Type,
                Version = client.Version,
                OSVersion = client.OSVersion,
                Culture = client.Culture,
                Latitude = client.Latitude,
                Longitude = client.Longitude,
                ClientType = connectionType == ConnectionType.Cellular ? Mobile : WiFi,
                IncludeAll = includeAll
            });

            var json = await _webClient.Post(GetUrl(DeviceDiscoveryURL), data, "text/json");

            var response = JsonConvert.DeserializeObject<DeviceDiscoveryResponse>(json);
            // Distinct uses the device type's default equality, so it only drops entries that
            // compare equal; a null response or a null device list is returned untouched.
            if (response?.Devices != null)
                response.Devices = response.Devices.Distinct().ToList();

            // Each description is followed by a comma and a space, so devices A and B log as "A,
            // B, "; a null response logs a count of 0 and an empty list.
            _logger.InContext().Information("DealerZone found devices (includeAll={0}): {1} - {2}",  includeAll, response?.Devices?.Count ?? 0, response?.Devices?.Aggregate(string.Empty, (s, device) => $"{s}{device.Description}, ") ?? string.Empty);
            return response;
        }

        private string GetUrl(string serviceName, params string[] args) =>
            string.Format(string.Format(ApiAddress, serviceName), args);
    }
}
