/*
 * Manages one connection to an MMS server: it finds devices, opens the socket, runs the command
 * handshake and reports connect and disconnect events to subscribers. GetDevices asks the
 * DealerZone service while an mDNS scan runs in parallel, and it uses the scan only when
 * DealerZone gives no devices. Connect opens the socket and runs Handshake. Handshake also runs
 * from the Connected event on reconnects, and MradHandshake runs when a status reply names an MRAD
 * server. Three flags (_handshakeNotNeeded, _mradHandshakeNotNeeded, HandshakeDone) ensure each
 * handshake is sent only once per connection. Disconnect, connection loss and the Disconnected
 * event all reset these flags.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

using Newtonsoft.Json;
using Plugin.Connectivity.Abstractions;
using Serilog;
using Serilog.MMS;
using CymeVel.MMS.Interfaces;
using CymeVel.MMS.Models;
using CymeVel.MMS.Utils;

using Xamarin.Forms;

namespace CymeVel.MMS
{
	public class MMSConnectionManager : IMMSConnectionManager
	{
        /// <summary>
        /// Static fields are set when the type is first used, so a missing IAppDetails service or a
        /// version string that cannot be parsed makes the type initializer throw.
        /// </summary>
        private static Version _appVersion = new Version(DependencyService.Get<IAppDetails>().GetVersionNumber());
        /// <summary>
        /// Firmware below this version is rejected by GetDeviceInfo with MinimumVersionNotMet,
        /// unless the version counts as debug bits.
        /// </summary>
        private static Version _minimumVersionSupported = new Version("6.1.20180316.0");
        /// <summary>
        /// Only Major, Minor and Build of this value are used, as separate thresholds in
        /// GetDeviceInfo's debug-bits test.
        /// </summary>
        private static Version _debugServerBitsVersionCompare = new Version("6.1.20170000.0");
        private static Version _lowestESeriesFirmwarePossible = new Version("6.0.0.0");

        private const string DealerZoneAddress = "https://dealerzone.example";
        private const string InstancePattern = "instance=(?<i>[^&]*)";
        private const string InstanceGroup = "i";
        private const int DealerZoneTimeout = 700;
        private const int MDnsScanTime = 3000;
        private const string DeviceInfoFormat = "http://{0}/upnp/devdesc/data.xml";
        private const string TextXml = "text/xml";
        private const string DeviceNamePattern = "<friendlyName>(?<name>[^<]+)</friendlyName>";
        private const string DeviceVersionPattern = "<modelNumber>(?<version>[^<]+)</modelNumber>";
        private const string DeviceGuidPattern = "LID:(?<guid>[^ ]+)";
        private const string GuidGroup = "guid";
        private const string NameGroup = "name";
        private const string Unknown = "UNKNOWN";
        private const string DisableDummyItemsCmd = "setoption dummy_all_tracks=false";
        private const string EnableInputBoxesCmd = "setoption supports_inputbox=true";
        /// <summary>
        /// Instance property key read on each status; a non-empty value starts the MRAD handshake.
        /// </summary>
        private const string MRADServerKey = "MRADServer";
        private const int NotSet = -1;

		private readonly IMMSConnection _mmsConnection;
		private readonly IDealerZoneService _dealerZoneService;
		private readonly IConnectivity _networkManager;
		private readonly IMDnsService _mdnsService;
		private readonly IWebClient _webClient;
		private readonly ILogger _logger;
		private readonly IRESTConnection _restConnection;

		private Uri _uri;
		/// <summary>
		/// True from the moment a handshake starts, so a second caller skips it instead of sending
		/// the command sequence again.
		/// </summary>
		private bool _handshakeNotNeeded;
		private bool _mradHandshakeNotNeeded;

        public MMSConnectionManager(IMMSConnection mmsConnection, IDealerZoneService dealerZoneService, IConnectivity networkManager, IMDnsService dnsService, IWebClient webClient, ILogger logger, IRESTConnection restConnection)
        {
            _mmsConnection = mmsConnection;
            _networkManager = networkManager;
            _dealerZoneService = dealerZoneService;
            _mdnsService = dnsService;
            _webClient = webClient;
            _logger = logger;
            _restConnection = restConnection;

            // init
            _handshakeNotNeeded = false;
            _mradHandshakeNotNeeded = false;

            // These handlers keep the handshake flags in step with the socket state; Dispose
            // detaches exactly these four.
            _mmsConnection.Disconnected += ConnectionDisconnected;
            _mmsConnection.StatusReceived += ConnectionStatusReceived;
            _mmsConnection.Connected += MmsConnectionConnected;
            _mmsConnection.ConnectionLost += MmsConnectionConnectionLost;

            HandshakeDone = false;
        }

        public event EventHandler Connected;

        public event EventHandler<DisconnectedEventArgs> Disconnected;

        public MMSClient Client { get; protected set; }

        public MMSDevice Device { get; protected set; }

        public bool HandshakeDone { get; private set; }

        public bool IsConnected => _mmsConnection.IsConnected;

        public void Dispose()
        {
            _mmsConnection.Disconnected -= ConnectionDisconnected;
            _mmsConnection.StatusReceived -= ConnectionStatusReceived;
            _mmsConnection.Connected -= MmsConnectionConnected;
            _mmsConnection.ConnectionLost -= MmsConnectionConnectionLost;

            _mmsConnection.Dispose();
            ((IDisposable)_networkManager).Dispose();
        }

        /// <summary>
        /// Returns an empty device list when there is no WiFi, or when DealerZone is unreachable
        /// and the mobile network is in use. Otherwise it returns DealerZone's devices, or the mDNS
        /// results when DealerZone gives null or an empty list.
        /// </summary>
        public async Task<DeviceDiscoveryResponse> GetDevices(MMSClient client, bool includeAll)
        {
            if (!_networkManager.IsConnectedWithWiFi())
            {
                _logger.InContext(nameof(GetDevices)).Information("GetDevices - no wifi - empty response");
                return GetEmptyDeviceDiscoveryResponse(client);
            }
            
            bool isDealerZoneReachable = await IsDealerZoneReachable();

			if (!isDealerZoneReachable && _networkManager.IsConnectedWithMobile())
			{
				return GetEmptyDeviceDiscoveryResponse(client);
			}

			// The mDNS scan starts before the DealerZone request is awaited, so both run at the
			// same time and the scan costs no extra time when it is needed.
			var discoveryTask = StartLookingForLocalDevices();

            DeviceDiscoveryResponse response = null;

			if (isDealerZoneReachable)
            {
				response = await _dealerZoneService.GetDevices(client, _networkManager.GetConnectionType(), includeAll);
                if (response != null)
                {
                    // A response for the last-connected device only (includeAll false) is flagged
                    // as such, so callers can tell it apart from a full list.
                    response.IsLastConnectedFromDealerzone = !includeAll;
                }
			}

            if (response?.Devices == null || !response.Devices.Any())
            {
                return await GetDevicesFromMDNS(client, discoveryTask);
            }

            return response;
		}

        /// <summary>
        /// Returns false on a bad URL or a failed socket connect. It throws ArgumentNullException
        /// for a null client, a client with an empty Guid, or a null device. Client and Device are
        /// assigned only after the socket connects.
        /// </summary>
        public async Task<bool> Connect(MMSClient client, MMSDevice device)
        {
            if (client == null || client.Guid == Guid.Empty)
            {
                throw new ArgumentNullException(nameof(client));
            }

            if (device == null)
            {
                throw new ArgumentNullException(nameof(device));
            }

            if (_mmsConnection.IsConnected)
            {
                _logger.InContext(nameof(Connect)).Information("Connect invoked, but already connected - disconnecting");
                // Subscribers are not told about this disconnect, because a new connection follows
                // at once.
                await DisconnectWithoutNotification();
            }

            try
            {
                _uri = new Uri(device.URL);
            }
            catch
            {
                _logger.InContext(nameof(Connect)).Error("Incorrect device URL: {0}", device.URL);
                return false;
            }

            if (await _mmsConnection.Connect(_uri.Host, _uri.IsDefaultPort ? 5004 : _uri.Port))
            {
                Client = client;
                Device = device;

                // The Connected event handler may already have run the handshake, in which case
                // this returns false and Connected was raised there, so the event fires once.
                bool doneNow = await Handshake(_uri, client);
                _logger.InContext(nameof(Connect)).Debug("MMS Connection handshake executed, _handshakeNotNeeded = {0}", _handshakeNotNeeded);

                // The REST connection is initialized even when the handshake was skipped or
                // failed.
                _restConnection.Initialize(device);

                if (doneNow)
                {
                    Connected?.Invoke(this, EventArgs.Empty);
                }
                
                return true;
            }

			return false;
		}

        public async Task Disconnect()
        {
            // Flags are reset before sending Exit so that the next connection repeats both
            // handshakes.
            _handshakeNotNeeded = false;
            _mradHandshakeNotNeeded = false;
            HandshakeDone = false;
            await _mmsConnection.Send(MMSCommand.Exit);
            await _mmsConnection.Disconnect();
        }

        /// <summary>
        /// Reads the device description XML over HTTP at the address's default HTTP port; the port
        /// argument is only stored in the result and logged. A Guid or version string that cannot
        /// be parsed throws out of this method.
        /// </summary>
        public async Task<MMSDeviceContainer> GetDeviceInfo(string ipAddress, int port, Guid clientGuid)
        {
            string content = await _webClient.Get(string.Format(DeviceInfoFormat, ipAddress), TextXml);

            if (string.IsNullOrEmpty(content))
            {
                _logger.InContext(nameof(GetDeviceInfo)).Warning("Server didn't return xml with device information");
                return new MMSDeviceContainer(null, ConnectedFailReason.NoResponse);
            }

            string deviceName = Unknown;
            var deviceGuid = Guid.Empty;

            var match = Regex.Match(content, DeviceNamePattern);
            if (match.Success)
            {
                deviceName = match.Groups[NameGroup].Value;
            }
            else
            {
                _logger.InContext(nameof(GetDeviceInfo)).Warning("Device name not found: {0}", content.Replace("\r\n", string.Empty));
                return new MMSDeviceContainer(null, ConnectedFailReason.MissingData);
            }

            match = Regex.Match(content, DeviceGuidPattern);
            if (match.Success)
            {
                // The guid is the text after "LID:" up to the next space.
                deviceGuid = new Guid(match.Groups[GuidGroup].Value);
            }
            else
            {
                _logger.InContext(nameof(GetDeviceInfo)).Warning("Device guid not found: {0}", content.Replace("\r\n", string.Empty));
                return new MMSDeviceContainer(null, ConnectedFailReason.MissingData);
            }

            match = Regex.Match(content, DeviceVersionPattern);
            if (match.Success)
            {
                // Everything from the first whitespace on is removed, so "6.1.20180316.0 beta"
                // parses as 6.1.20180316.0.
                var version = new Version(Regex.Replace(match.Groups["version"].Value, @"\s+.*", string.Empty));

                // debug bits skip the firmware checks
                if ((version.Major < _debugServerBitsVersionCompare.Major) || (version.Minor < _debugServerBitsVersionCompare.Minor) || (version.Build >= _debugServerBitsVersionCompare.Build))
                {
                    // completely unsupported device (OEM units)
                    if (version.CompareTo(_lowestESeriesFirmwarePossible) < 0)
                    {
                        _logger.InContext(nameof(GetDeviceInfo)).Warning("Device @ {0} is not a supported device.", ipAddress);
                        return new MMSDeviceContainer(null, ConnectedFailReason.UnsupportedDevice);
                    }

                    // we know its a firmware version, so check if it meets the minimum firmware version
                    if (version.CompareTo(_minimumVersionSupported) < 0)
                    {
                        _logger.InContext(nameof(GetDeviceInfo)).Warning("Device @ {0} is not running a supported version (>= {1})", ipAddress, _minimumVersionSupported.ToString());
                        return new MMSDeviceContainer(null, ConnectedFailReason.MinimumVersionNotMet);
                    }

                    // great, we have a supported device
                }

                // otherwise it is a debug version, so don't care if it is lower than minimum version
            }
            
            _logger.InContext(nameof(GetDeviceInfo)).Information("Device {0}:{1} has been found. Name={2}, Guid={3}", ipAddress, port, deviceName, deviceGuid);
            return new MMSDeviceContainer(new MMSDevice(DiscoveryType.SameIp, deviceGuid, clientGuid, deviceName, ipAddress, port), ConnectedFailReason.NotFailed);
        }

        /// <summary>
        /// Both sends run even if the first fails, because &amp;= does not short-circuit. The
        /// result is true only if every send succeeded.
        /// </summary>
        public async Task<bool> UnsubscribeEvents()
        {
            var isProcessed = await _mmsConnection.SendPreformatted(MMSCommand.SubscribeEvents, bool.FalseString);

            if (_mmsConnection.IsMradStatusReceived)
            {
                isProcessed &= await _mmsConnection.SendToMRAD(MMSCommand.SubscribeEvents, bool.FalseString);
            }

            return isProcessed;
        }

		/// <summary>
		/// Sends the four commands in order and stops at the first failure. It returns false
		/// without sending anything until a handshake has completed.
		/// </summary>
		public async Task<bool> GetStatus()
		{
			var isProcessed = HandshakeDone;

			if (isProcessed)
			{
				isProcessed = await _mmsConnection.Send(MMSCommand.SubscribeEvents);
			}

			if (isProcessed)
			{
				isProcessed = await _mmsConnection.Send(MMSCommand.GetStatus);
			}

			if (isProcessed)
			{
                isProcessed = await _mmsConnection.SendToMRAD(MMSCommand.SubscribeEvents);
            }

			if (isProcessed)
			{
                isProcessed = await _mmsConnection.SendToMRAD(MMSCommand.GetStatus);
            }

            return isProcessed;
        }

		protected async Task<bool> IsDealerZoneReachable()
		{
			bool result = false;

			try
			{
				// The timeout constant is passed through unchanged; any exception is logged and
				// reported as unreachable.
				result = await _networkManager.IsRemoteReachable(DealerZoneAddress, 80, DealerZoneTimeout);
				_logger.InContext(nameof(IsDealerZoneReachable)).Information("DealerZone reachability = {0}", result);
			}
			catch (Exception ex)
			{
				_logger.InContext(nameof(IsDealerZoneReachable)).Error(ex, "Exception while testing DealerZone connectivity");
			}

			return result;
		}

		/// <summary>
		/// Returns true only when this call completed the handshake. It returns false when the
		/// handshake was skipped or failed. On failure the connection is dropped.
		/// </summary>
		protected async Task<bool> Handshake(Uri uri, MMSClient client)
		{
            if (_handshakeNotNeeded)
            {
                _logger.InContext(nameof(Handshake)).Warning("Handshake already done, skipping.");
                return false;
            }

            try
            {
                // The flag is set before the first await, so the Connected handler and Connect
                // cannot both send the sequence.
                _handshakeNotNeeded = true;

                // ENCODING is usually not needed because modern version of the server use UTF-8 by default
                await _mmsConnection.Send(MMSCommand.SetEncoding, "65001"); // UTF-8
                await _mmsConnection.Send(MMSCommand.SetClientType, client.Type);
                await _mmsConnection.Send(MMSCommand.SetClientVersion, _appVersion);
                await _mmsConnection.Send(MMSCommand.SetXMLMode, "Lists");

                await _mmsConnection.Send(MMSCommand.SetHost, uri.Host);

                var match = Regex.Match(uri.PathAndQuery, InstancePattern);
                if (match.Success)
                {
                    await _mmsConnection.Send(MMSCommand.SetInstance, match.Groups[InstanceGroup].Value);
                }

                await _mmsConnection.Send(DisableDummyItemsCmd);
                await _mmsConnection.Send(EnableInputBoxesCmd);

                await _mmsConnection.Send(MMSRequest.BrowseInstances.ToString());
                await _mmsConnection.Send(MMSCommand.SubscribeEvents);

                await _mmsConnection.Send(MMSCommand.GetStatus);
                HandshakeDone = true;
                
                _logger.InContext(nameof(Handshake)).Information("Handshake finished");

                return true;
            }
            catch (Exception ex)
            {
                _logger.InContext(nameof(Handshake)).Error("Handshake error: " + ex);
                // Disconnect already clears the flag, and it is cleared again after the await so
                // that a later connect retries the handshake.
                await Disconnect();
                _handshakeNotNeeded = false;
                return false;
            }
        }

        /// <summary>
        /// Sends a shorter setup sequence to the MRAD server. It does not set HandshakeDone. On
        /// error it clears its flag, so the next status reply tries again.
        /// </summary>
        protected async Task MradHandshake(MMSClient client)
        {
            if (_mradHandshakeNotNeeded)
            {
                _logger.InContext(nameof(MradHandshake)).Warning("MRAD handshake already done, skipping.");
                return;
            }

            try
            {
                _mradHandshakeNotNeeded = true;

                await _mmsConnection.SendToMRAD(MMSCommand.SetEncoding, "65001"); // UTF-8
                // Client may still be null here, because a status can arrive before Connect
                // assigns it.
                await _mmsConnection.SendToMRAD(MMSCommand.SetClientType, client?.Type);
                await _mmsConnection.SendToMRAD(MMSCommand.SetXMLMode, "Lists");
                await _mmsConnection.SendToMRAD(MMSCommand.SubscribeEvents);
                await _mmsConnection.SendToMRAD(MMSCommand.GetStatus);

                _logger.InContext(nameof(MradHandshake)).Information("MRAD Handshake finished");
            }
            catch (Exception ex)
            {
                _logger.InContext(nameof(MradHandshake)).Error("MRAD handshake error: " + ex);
                _mradHandshakeNotNeeded = false;
            }
        }

        /// <summary>
        /// Runs on every socket connect, including reconnects after a lost connection. It reuses
        /// the URI and client from the last successful Connect and does nothing before the first
        /// one.
        /// </summary>
        private async void MmsConnectionConnected(object sender, EventArgs e)
        {
            _logger.InContext(nameof(MmsConnectionConnected)).Debug("MMS Connection connected, _handshakeNotNeeded = {0}", _handshakeNotNeeded);
            if (this.Client != null)
            {
                bool doneNow = await Handshake(_uri, this.Client);

                if (doneNow)
                {
                    this.Connected?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Only the flags are cleared, so the handshake repeats when the connection returns.
        /// Subscribers are not notified.
        /// </summary>
        private void MmsConnectionConnectionLost(object sender, EventArgs e)
        {
            _handshakeNotNeeded = false;
            HandshakeDone = false;
            _mradHandshakeNotNeeded = false;
            _logger.InContext(nameof(MmsConnectionConnectionLost)).Debug("MMS Connection connection lost");
        }

        /// <summary>
        /// Each status reply is checked; the _mradHandshakeNotNeeded flag keeps repeat statuses
        /// from resending the MRAD setup.
        /// </summary>
        private async void ConnectionStatusReceived(object sender, EventArgs e)
        {
            if (!string.IsNullOrEmpty(_mmsConnection.GetInstanceProperty<string>(MRADServerKey)))
            {
                await MradHandshake(this.Client);
            }
        }

        private DeviceDiscoveryResponse GetEmptyDeviceDiscoveryResponse(MMSClient client)
        {
            return new DeviceDiscoveryResponse()
            {
                ClientGuid = client.Guid,
                Longitude= client.Longitude,
                Latitude= client.Latitude,
                Devices= new List<MMSDevice>()
            };
        }

        /// <summary>
        /// On mobile data no LAN scan is done and an already completed empty list is returned, so
        /// callers can await either case the same way.
        /// </summary>
        private Task<List<LocalDevice>> StartLookingForLocalDevices()
        {
			if (_networkManager.IsConnectedWithMobile())
			{
				// skip mDNS lookup since LAN is not available
				_logger.InContext(nameof(StartLookingForLocalDevices)).Information("LAN not available - skipped mDNS lookup");
				return Task.FromResult(new List<LocalDevice>());
			}

			return _mdnsService.DiscoverDevices(MDnsScanTime);
        }

        /// <summary>
        /// Never returns null. If the scan or a device Id that is not a Guid throws, the error
        /// message is stored and Devices stays the empty list.
        /// </summary>
        private async Task<DeviceDiscoveryResponse> GetDevicesFromMDNS(MMSClient client, Task<List<LocalDevice>> discoveryTask)
        {
            var result = GetEmptyDeviceDiscoveryResponse(client);

            try
            {
                var localDevices = await discoveryTask;

                result.Devices = localDevices.Select(x => new MMSDevice(DiscoveryType.mDNS, new Guid(x.Id), client.Guid, x.Name, x.IpAddress, x.Port)).ToList();

                _logger.InContext(nameof(GetDevicesFromMDNS)).Information("mDNS found devices: {0} - {1}", result?.Devices?.Count ?? 0, result?.Devices?.Aggregate(string.Empty, (s, device) => s + device.Description + ", ") ?? string.Empty);
            }
            catch (Exception ex)
            {
                _logger.InContext(nameof(GetDevicesFromMDNS)).Error(ex, "Exception while getting devices using mDNS");
                result.ErrorMessage = ex.Message;
            }

            return result;
        }

        /// <summary>
        /// Resets all handshake state before forwarding the event, so subscribers that reconnect
        /// from it start a fresh handshake.
        /// </summary>
        private void ConnectionDisconnected(object sender, DisconnectedEventArgs e)
        {
            _handshakeNotNeeded = false;
            HandshakeDone = false;
            _mradHandshakeNotNeeded = false;
            _logger.InContext(nameof(ConnectionDisconnected)).Debug("MMS Connection disconnected, _handshakeNotNeeded = {0}", _handshakeNotNeeded);
            Disconnected?.Invoke(this, e);
        }

        /// <summary>
        /// The handler is detached only for the duration of Disconnect and is always reattached in
        /// finally, even if Exit or the disconnect throws. Disconnect still resets the flags
        /// itself.
        /// </summary>
        private async Task DisconnectWithoutNotification()
        {
            _logger.InContext(nameof(DisconnectWithoutNotification)).Debug("Invoked DisconnectWithoutNotification");
            _mmsConnection.Disconnected -= ConnectionDisconnected;
            try
            {
                await Disconnect();
            }
            finally
            {
                _mmsConnection.Disconnected += ConnectionDisconnected;
            }
        }
    }
}
