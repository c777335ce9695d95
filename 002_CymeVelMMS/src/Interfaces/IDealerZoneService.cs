/*
 * Contract for fetching a client's devices, filtered by connectivity ConnectionType and an
 * includeAll flag.
 */
using Plugin.Connectivity.Abstractions;

using System.Threading.Tasks;

using CymeVel.MMS.Models;

namespace CymeVel.MMS.Interfaces
{
    public interface IDealerZoneService
    {
        Task<DeviceDiscoveryResponse> GetDevices(MMSClient client, ConnectionType connectionType, bool includeAll);
    }
}
