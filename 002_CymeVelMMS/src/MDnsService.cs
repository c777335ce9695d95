/*
 * Browses the local network over mDNS for hosts advertising the service type in MmsProtocolName
 * and turns each accepted host into a LocalDevice. DiscoverDevices waits up to scanTime
 * milliseconds for answers and filters hosts by their TXT properties. It then fills in name, id,
 * address and port, letting TXT values replace the host's own name and id.
 */
using Newtonsoft.Json;
using Plugin.Connectivity.Abstractions;
using Serilog;
using Serilog.MMS;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using CymeVel.MMS.Interfaces;
using CymeVel.MMS.Models;
using Zeroconf;

namespace CymeVel.MMS
{
    public class MDnsService : IMDnsService
    {
        private const string MmsProtocolName = "_ac-mcs._tcp.local.";
        private const string Mirage = "Mirage";
        private const string DescriptionKey = "desc";
        private const string GuidKey = "lid";
        private const string SkuKey = "sku";
        private const string BrandKey = "brand";
        private const string ValidSkuPattern = "MMS-.e";
        private readonly ILogger _logger;

        public MDnsService(ILogger logger)
        {
            _logger = logger;
        }

        public async Task<List<LocalDevice>> DiscoverDevices(int scanTime)
        {
            var devices = new List<LocalDevice>();
            IReadOnlyList<IZeroconfHost> zeroConfHosts;

            try
            {
                zeroConfHosts = await ZeroconfResolver.ResolveAsync(MmsProtocolName, TimeSpan.FromMilliseconds(scanTime));
            }
            catch (Exception ex)
            {
                // A resolver failure is logged and yields an empty list rather than an exception.
                _logger.Error(ex, "Resolving mDNS devices failed");
                return devices;
            }

            foreach (var zeroConfHost in zeroConfHosts)
            {
                var protocol = zeroConfHost.Services.FirstOrDefault(x => x.Key == MmsProtocolName);
                // Hosts that do not list the service are skipped; FirstOrDefault gives a pair with
                // a null Value when the key is absent.
                if (protocol.Value == null)
                    continue;

                // Only the first property set whose brand is Mirage is used; when none exists,
                // properties stays null and the host is accepted without any sku check.
                var properties = protocol.Value.Properties.FirstOrDefault(x => x.ContainsKey(BrandKey) && x[BrandKey] == Mirage);

                if (properties != null)
                {
                    if (properties.ContainsKey(SkuKey))
                    {
                        // IsMatch is unanchored, so an sku such as "MMS-1e", or any value
                        // containing such a match, passes, while other values skip the host.
                        if (!Regex.IsMatch(properties[SkuKey], ValidSkuPattern))
                            continue;
                    }
                    else if (!properties.ContainsKey(SkuKey))
                        continue;
                }

                var device = new LocalDevice
                {
                    Id = zeroConfHost.Id,
                    Name = zeroConfHost.DisplayName,
                    IpAddress = zeroConfHost.IPAddress,
                    Port = protocol.Value.Port > 0 ? protocol.Value.Port : 5004
                };

                if (properties != null && properties.ContainsKey(DescriptionKey))
                {
                    device.Name = properties[DescriptionKey];
                }

                if (properties != null && properties.ContainsKey(GuidKey))
                {
                    device.Id = properties[GuidKey];
                }

                devices.Add(device);
            }

            return devices;
        }
    }
}
