using System;
using System.Threading.Tasks;
using CymeVel.MMS.Models;

namespace CymeVel.MMS.Interfaces
{
    /// <summary>
    /// Owns discovery, connecting, handshake and status for one device at a time.
    /// </summary>
    public interface IMMSConnectionManager : IDisposable
    {
        event EventHandler Connected;
        event EventHandler<DisconnectedEventArgs> Disconnected;

        /// <summary>
        /// returns true if the connection to the device is established
        /// </summary>
        bool IsConnected { get; }
        /// <summary>
        /// returns true if the connection to the device is established and our handshake has been completed
        /// </summary>
        bool HandshakeDone { get; }

        /// <summary>
        /// Returns the client currently connected to the device (if any)
        /// </summary>
        MMSClient Client { get; }
        /// <summary>
        /// Returns the device currently connected to (if any)
        /// </summary>
        MMSDevice Device { get; }

        /// <summary>
        /// This runs through the discovery process returning any available devices.  It will check for owned, same ip and mdns devices possible.
        /// </summary>
        Task<DeviceDiscoveryResponse> GetDevices(MMSClient client, bool includeAll);

        /// <summary>
        /// Connects to a given device using an MMSClient (holds our callbacks for handling communication)
        /// </summary>
        Task<bool> Connect(MMSClient client, MMSDevice device);
        /// <summary>
        /// Disconnects from the current device
        /// </summary>
        Task Disconnect();

        /// <summary>
        /// Get instance, amplifier name, zone and source
        /// </summary>
        Task<MMSDeviceContainer> GetDeviceInfo(string ipAddress, int port, Guid clientGuid);

        /// <summary>
        /// Unsubscribes events. For REST calls
        /// </summary>
        Task<bool> UnsubscribeEvents();

        /// <summary>
        /// Get the status
        /// </summary>
        Task<bool> GetStatus();
    }
}
