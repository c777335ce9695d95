/*
 * Keeps a cache of device properties over the device's JSON HTTP API. Initialize sends a handshake
 * and starts a background loop that polls every half second, stores each received name/value event
 * and raises PropertiesChanged with the whole batch. Commands go out as GET requests whose path
 * holds one or more script commands joined by slashes, each tagged with a per-session client GUID.
 * A redirect or a 418 reply moves the session to the host named in the Location header and repeats
 * the handshake. Events from the IMMSConnection switch the selected instance, or the zone when the
 * cache shows an MRAD server.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using CymeVel.MMS.Interfaces;
using CymeVel.MMS.Models;
using CymeVel.MMS.Utils;
using Serilog;
using Serilog.Context;
using Serilog.MMS;

namespace CymeVel.MMS
{
    public class RESTConnection : IRESTConnection
    {
        /// <summary>
        /// GetProperty&lt;int&gt; returns this for a key never received, so callers can tell a
        /// missing number from 0.
        /// </summary>
        private const int NotSet = -1;
        private static readonly string CommandUrlFormat = "http://{0}/api/{1}/?clientId={2}";
        /// <summary>
        /// Carries no command; PollData reads the reply as RESTData events.
        /// </summary>
        private static readonly string PollUrlFormat = "http://{0}/api/?clientId={1}";
        /// <summary>
        /// Milliseconds between SetClientType and the rest of the handshake.
        /// </summary>
        private const int InitialDelay = 100;

        /// <summary>
        /// Milliseconds slept after each poll, on top of the time the request itself takes.
        /// </summary>
        private const int PollingInterval = 500;
        /// <summary>
        /// Milliseconds a zone change waits before acting when ActiveZoneChanged has no subscriber
        /// yet.
        /// </summary>
        private const int OneTimePoolInterval = 1000;
        /// <summary>
        /// Poll stops once more than this many polls in a row have failed, that is after the fifth.
        /// </summary>
        private const int PollingRetries = 4;
        private const string MediaArtChangedKey = "MediaArtChanged";
        private const string MRADPrefix = "MRAD.";

        private readonly IMMSConnection _mmsConnection;

        /// <summary>
        /// Holds the latest value of each property name received from polling; Clear empties it and
        /// IsMrad reads it.
        /// </summary>
        private readonly ConcurrentDictionary<string, string> _properties = new ConcurrentDictionary<string, string>();

        private readonly ILogger _logger;

        /// <summary>
        /// Sent as clientId on every request; a redirect replaces it, so the new host sees a fresh
        /// client.
        /// </summary>
        private Guid SessionGuid;
        private readonly HttpClient _httpClient;
        /// <summary>
        /// Host for all URLs. It is null until Initialize runs, and a redirect replaces it.
        /// </summary>
        private string _ipAddress = null;
        /// <summary>
        /// Instance last selected. Handshake reselects it after a redirect, and the status handler
        /// compares against it.
        /// </summary>
        private string _lastInstance;
        /// <summary>
        /// Zone last requested, stored without its "Zone_" prefix.
        /// </summary>
        private string _lastZone;
        /// <summary>
        /// One source per Initialize; cancelling it stops that session's poll loop at its next
        /// turn.
        /// </summary>
        private CancellationTokenSource _cancellationTokenSource;
        /// <summary>
        /// Counts consecutive failed poll requests; any non-empty reply resets it.
        /// </summary>
        private int _failedPollingCount;
        /// <summary>
        /// Set while a PollData call is in flight, so an overlapping call returns at once.
        /// </summary>
        private bool alreadyPolling = false;

        /// <summary>
        /// Each of the three connection events subscribed here is unsubscribed again in Dispose.
        /// </summary>
        public RESTConnection(IMMSConnection mmsConnection, ILogger logger)
        {
            _mmsConnection = mmsConnection;
            _logger = logger;
            SessionGuid = Guid.NewGuid();
            _httpClient = new HttpClient();
            _mmsConnection.StatusReceived += MMSConnectionStatusReceived;
            _mmsConnection.MradStatusReceived += MMSConnectionZoneChangeReceived;
            _mmsConnection.MradZoneChanged += MMSConnectionActiveZoneChangedReceived;
        }

        public event EventHandler<IList<MMSPropertyChanged>> PropertiesChanged;
        public event EventHandler<string> ActiveZoneChanged;

        /// <summary>
        /// Restarts the connection on a new device. The old poll loop is cancelled and the cache
        /// cleared, so subscribers see every old property go to null. A fresh poller starts only
        /// after the handshake has been sent.
        /// </summary>
        public async void Initialize(MMSDevice device)
        {
            _cancellationTokenSource?.Cancel();
            _cancellationTokenSource = new CancellationTokenSource();
            CancellationToken token = _cancellationTokenSource.Token;
            Clear();
            _ipAddress = device.IpAddress;
            _lastInstance = "";
            // A new session starts with no failed polls, or the failures of an earlier one stop its poller at once.
            _failedPollingCount = 0;

            await Handshake();
            StartPoller(token);
        }

        /// <summary>
        /// A missing key gives NotSet for int and default(T) for any other type. A present value
        /// goes through ConvertValue, so reading "True" as bool yields true.
        /// </summary>
        public T GetProperty<T>(string key)
        {
            string value = null;
            if (!_properties.TryGetValue(key, out value))
            {
                if (typeof(T) == typeof(int))
                {
                    return (T)(object)NotSet;
                }

                return default(T);
            }

            return ConvertValue<T>(value);
        }

        /// <summary>
        /// Returns the zone this class last selected, with the prefix stripped; GetActiveZone gives
        /// the connection's raw value instead.
        /// </summary>
        public string GetCurrentZone => _lastZone;

        public async Task<bool> Send(MMSCommand command, params object[] args)
        {
            return await Send(command.ToString(), args);
        }

        /// <summary>
        /// Prefixes the command name with "MRAD.", so SetZone becomes MRAD.SetZone ahead of its
        /// arguments.
        /// </summary>
        public async Task<bool> SendToMRAD(MMSCommand command, params object[] args)
        {
            return await Send(MRADPrefix + command.ToString(), args);
        }

        public void Dispose()
        {
            _mmsConnection.StatusReceived -= MMSConnectionStatusReceived;
            _mmsConnection.MradStatusReceived -= MMSConnectionZoneChangeReceived;
            _mmsConnection.MradZoneChanged -= MMSConnectionActiveZoneChangedReceived;
            // The poll loop ends and the HTTP client is released with the connection.
            _cancellationTokenSource?.Cancel();
            _httpClient.Dispose();
        }

        /// <summary>
        /// Puts the arguments after the command, separated by spaces: SetClientType with "jsonApi"
        /// becomes "SetClientType jsonApi". With no arguments a trailing space remains.
        /// </summary>
        private async Task<bool> Send(string command, params object[] args)
        {
            string parameters = string.Join(" ", args);
            string val = $"{command} {parameters}";
            return await Send(new List<string> { val });
        }

        /// <summary>
        /// Sends all commands in one GET. It returns false when there is no host or no command, or
        /// when the request throws, and true for any reply whatever its status.
        /// </summary>
        private async Task<bool> Send(List<string> commands)
        {

            if (string.IsNullOrEmpty(_ipAddress) || commands == null || commands.Count == 0) return false;
            try
            {
                // For example, ["SetInstance A", "GetStatus"] becomes "SetInstance A/GetStatus" in
                // the path.
                string joinCommands = string.Join("/", commands);
                string url = string.Format(CommandUrlFormat, _ipAddress, "script/" + joinCommands, SessionGuid.ToString());

                _logger.Debug("REST sending: {0}", url);
                using HttpResponseMessage result = await _httpClient.GetAsync(url);
                _logger.Debug("REST finished sending: {0}", url);

                // On a 302, 307 or 418 reply the session moves to the Location host: the cache is
                // cleared, a new GUID is issued and the handshake runs again with the previously
                // selected instance.
                if (result.StatusCode == System.Net.HttpStatusCode.Redirect ||
                    result.StatusCode == System.Net.HttpStatusCode.TemporaryRedirect ||
                    (int)result.StatusCode == 418)
                {
                    // GetValues throws when Location is absent, and the catch below then returns
                    // false.
                    List<string> headerArray = new List<string>(result.Headers.GetValues("Location"));
                    if (headerArray != null && headerArray.Count > 0)
                    {
                        Uri uri = new Uri(headerArray[0]);
                        _ipAddress = uri.Host;
                        Clear();
                        // Kept in a local so Handshake can reselect it. Resetting the field means
                        // the next status event sees a change and selects its instance again.
                        string lastInstance = _lastInstance;
                        _lastInstance = string.Empty;
                        SessionGuid = Guid.NewGuid();
                        await Handshake(lastInstance);
                    }
                }

                return true;
            }
            catch (Exception ex)
            {
                (_logger.InContext(nameof(Send))).Error(ex, "Error while sending {0} to REST connection",
                    string.Join(",", commands));
                return false;
            }
        }

        /// <summary>
        /// Performs one poll: it fetches events, stores each in the cache and raises
        /// PropertiesChanged once with all that were stored. A failed request adds to
        /// _failedPollingCount, an empty reply neither adds to it nor resets it, and a reply that
        /// fails to parse is logged and dropped.
        /// </summary>
        private async Task PollData()
        {
            

            
            // Skips this turn entirely while an earlier poll is still running.
            if (!alreadyPolling)
            {
                try
                {
                    alreadyPolling = true;

                    string url = string.Format(PollUrlFormat, _ipAddress, SessionGuid.ToString());
                    string result = string.Empty;

                    try
                    {
                        using (var objResp = await _httpClient.GetAsync(url))
                        {
                            result = await objResp?.Content?.ReadAsStringAsync();
                        }
                    }
                    catch (Exception ex)
                    {
                        // Interlocked because the poll loop reads the count from another task.
                        int retrie = Interlocked.Increment(ref _failedPollingCount);
                        (_logger.InContext(nameof(PollData))).Error(ex, "Error while polling from REST connection, failed {0} times", retrie);

                        alreadyPolling = false;
                        return;
                    }

                    if (!string.IsNullOrEmpty(result))
                    {
                        // Any non-empty reply proves the host reachable, so the failure streak
                        // restarts at zero.
                        Interlocked.Exchange(ref _failedPollingCount, 0);
                        RESTData data;
                        var time = DateTime.Now;
                        (_logger.InContext(nameof(PollData))).Information("PolledData: {0}:{1} {2}", time.Second, time.Millisecond.ToString(), result);
                        
                        List<RESTEvent> events;
                        try
                        {
                            data = JsonConvert.DeserializeObject<RESTData>(result);
                        }
                        catch (Exception ex)
                        {
                            (_logger.InContext(nameof(PollData))).Error(ex, "Error while deserializing REST response");
                            alreadyPolling = false;
                            return;
                        }

                        events = data?.Events;
                        if (events != null)
                        {
                            var changedProperties = new List<MMSPropertyChanged>(events.Count);

                            try
                            {
                                // Each event is stored and reported even when its value did not
                                // change.
                                foreach (var restEvent in events)
                                {
                                    try
                                    {
                                        var mmsEvent = new MMSPropertyChanged
                                        { Property = restEvent.Name, Value = restEvent.Value };
                                        SetNewValue(mmsEvent);
                                        changedProperties.Add(mmsEvent);
                                    }
                                    catch (Exception ex)
                                    {
                                        // A faulty event is logged and skipped; the rest of the
                                        // batch still goes out.
                                        string name = restEvent?.Name ?? "UNKNOWN";
                                        (_logger.InContext(nameof(PollData))).Warning(ex, "Error processing specific event " + name);
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                (_logger.InContext(nameof(PollData))).Error(ex, "Error processing REST events");
                            }

                            // Subscribers get one list per poll, and none when no event was
                            // stored.
                            if (changedProperties.Any())
                            {
                                PropertiesChanged?.Invoke(this, changedProperties);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    (_logger.InContext(nameof(PollData))).Error(ex, "Error while polling for REST data");
                }
                finally
                {
                    // Clears the flag on every path, so the next turn of the loop can poll again.
                    alreadyPolling = false;
                }
            }
            
        }

        /// <summary>
        /// Repeats poll then wait on the thread pool until Poll returns false. The wait is not
        /// cancelled itself, so a cancelled loop ends at its next Poll.
        /// </summary>
        private void StartPoller(CancellationToken token)
        {
            Task.Run(async () =>
            {
                while (await Poll(token))
                {
                    await Task.Delay(PollingInterval);
                }
            });
        }

        /// <summary>
        /// Ends the loop when there is no host, on cancellation, or once failures exceed
        /// PollingRetries; in that last case the cache is cleared, so subscribers see every value
        /// drop to null. For example, five failed requests in a row leave the count at 5, which
        /// exceeds 4, so the next turn stops.
        /// </summary>
        private async Task<bool> Poll(CancellationToken token)
        {
            if (string.IsNullOrEmpty(_ipAddress) || token.IsCancellationRequested) return false;

            if (_failedPollingCount > PollingRetries)
            {
                (_logger.InContext(nameof(Poll))).Information("Polling from REST connection failed {0} times, clearing properties", _failedPollingCount);
                Clear();
                return false;
            }

            await PollData();
            return true;
        }

        /// <summary>
        /// Declares the JSON API client type and waits InitialDelay. Then, in one request, it
        /// optionally reselects forceInstance, asks for status and subscribes to MRAD events.
        /// </summary>
        private async Task Handshake(string forceInstance = "")
        {
            (_logger.InContext(nameof(Handshake))).Information("Handshake");
            await Send(MMSCommand.SetClientType, "jsonApi");
            await Task.Delay(InitialDelay);
            var commands = new List<string>();
            if (!string.IsNullOrEmpty(forceInstance))
            {
                commands.Add($"SetInstance {forceInstance}");
            }

            commands.Add("GetStatus");
            commands.Add("Mrad.SubscribeEvents true");
            await Send(commands);
            (_logger.InContext(nameof(Handshake))).Information("Handshake done");
        }

        /// <summary>
        /// Follows the connection's active instance, but only outside MRAD mode; in MRAD mode the
        /// zone handler selects the instance instead.
        /// </summary>
        private async void MMSConnectionStatusReceived(object sender, EventArgs e)
        {
            if (_lastInstance != _mmsConnection.ActiveInstanceFQN && !IsMrad)
            {
                // Recorded before the await, so a second status event naming the same instance is
                // ignored.
                _lastInstance = _mmsConnection.ActiveInstanceFQN;
                await ChangeInstance(_mmsConnection.ActiveInstanceFQN);
            }

        }

        /// <summary>
        /// Switches to the connection's active zone and then to its instance, both captured when
        /// the event fires.
        /// </summary>
        private async void MMSConnectionZoneChangeReceived(object sender, EventArgs e)
        {
            var zone = _mmsConnection.ActiveZone;
            string FQN = _mmsConnection.ActiveInstanceFQN;

            var zonePrefix = "Zone_";
            // Strips the prefix so "Zone_Kitchen" becomes "Kitchen", the form stored in _lastZone.
            if (zone.StartsWith(zonePrefix))
            {
                zone = zone.Substring(zonePrefix.Length);
            }

            if (_lastZone != zone && IsMrad)
            {
                (_logger.InContext(nameof(MMSConnectionZoneChangeReceived))).Information("Setting zone to {0}", _mmsConnection.ActiveZone);
                (_logger.InContext(nameof(MMSConnectionZoneChangeReceived))).Information("Setting instance to {0}", FQN);              

                // With no ActiveZoneChanged subscriber yet, the work waits OneTimePoolInterval on
                // the thread pool, so a handler attached within that second still receives the
                // zone. The event is raised even if still nobody listens.
                if (ActiveZoneChanged == null)
                {
                    Task.Run(async () =>
                    {
                        await Task.Delay(OneTimePoolInterval);

                        ActiveZoneChanged?.Invoke(this, zone);

                        await ChangeZone(zone);
                        await ChangeInstance(FQN);
                    });
                }
                else
                {
                    ActiveZoneChanged?.Invoke(this, zone);
                    await ChangeZone(zone);
                    await ChangeInstance(FQN);

                }

            }
        }

        /// <summary>
        /// Follows the same flow as the zone status handler, but the zone arrives with the event
        /// and the switch also selects the zone's source.
        /// </summary>
        private async void MMSConnectionActiveZoneChangedReceived(object sender, string zone)
        {
            (_logger.InContext(nameof(MMSConnectionActiveZoneChangedReceived))).Information("REST swiching to {0}", zone);
            var zonePrefix = "Zone_";
            if (zone.StartsWith(zonePrefix))
            {
                zone = zone.Substring(zonePrefix.Length);
            }

            if (_lastZone != zone && IsMrad)
            {
                (_logger.InContext(nameof(MMSConnectionActiveZoneChangedReceived))).Information("Setting zone to {0}", zone);
                if (ActiveZoneChanged == null)
                {
                    Task.Run(async () =>
                    {
                        await Task.Delay(OneTimePoolInterval);

                        ActiveZoneChanged?.Invoke(this, zone);
                        ChangeZoneAndSource(zone);
                    });
                }
                else
                {
                    ActiveZoneChanged?.Invoke(this, zone);
                    ChangeZoneAndSource(zone);
                }

            }
        }

        /// <summary>
        /// Selects the zone and its source, then refreshes both MRAD and normal status in one
        /// request. Records the zone first, as ChangeZone does.
        /// </summary>
        public async Task ChangeZoneAndSource(string zone)
        {
            (_logger.InContext(nameof(ChangeZoneAndSource))).Information("Setting zone to {0} and selecting its source", zone);
            _lastZone = zone;

            var commands = new List<string>();
            commands.Add($"MRAD.SetZone {zone}");
            commands.Add($"MRAD.SetSource");
            commands.Add($"MRAD.GetStatus");
            commands.Add($"GetStatus");
            await Send(commands);
        }

        /// <summary>
        /// Records the instance before sending, so a redirect's handshake selects it on the new host.
        /// </summary>
        public async Task ChangeInstance(string instanceName)
        {
            (_logger.InContext(nameof(ChangeInstance))).Information("Setting instance to {0}", instanceName);
            _lastInstance = instanceName;
            
            var commands = new List<string>();
            commands.Add($"SetInstance {instanceName}");
            commands.Add($"GetStatus");
            await Send(commands);
        }

        /// <summary>
        /// Records the zone, then selects it and asks for MRAD status in one request.
        /// </summary>
        public async Task ChangeZone(string zoneName)
        {
            _lastZone = zoneName;
          
            var commands = new List<string>();
            commands.Add($"MRAD.SetZone {zoneName}");
            commands.Add($"MRAD.GetStatus");
            await Send(commands);
        }

        /// <summary>
        /// Stores the new value and copies the previous one into OldValue. For a key seen for the
        /// first time, OldValue stays as the caller set it. Returns whether the value changed.
        /// </summary>
        private bool SetNewValue(MMSPropertyChanged mmsEvent)
        {
            if (_properties.ContainsKey(mmsEvent.Property))
            {
                mmsEvent.OldValue = _properties[mmsEvent.Property];
            }

            _properties[mmsEvent.Property] = mmsEvent.Value;
            return mmsEvent.OldValue != mmsEvent.Value;
        }

        /// <summary>
        /// Empties the cache and reports every removed key with its old value and a null new value;
        /// subscribers get the list even when it is empty.
        /// </summary>
        private void Clear()
        {
            // Taking a snapshot first means the reported pairs are those present before clearing.
            var pairs = _properties.ToArray();
            var events = new List<MMSPropertyChanged>(pairs.Length);
            _properties.Clear();
            foreach (var pair in pairs)
            {
                var mmsEvent = new MMSPropertyChanged {Property = pair.Key, OldValue = pair.Value, Value = null};
                events.Add(mmsEvent);
            }

            PropertiesChanged?.Invoke(this, events);
        }

        /// <summary>
        /// Handles bool, string and int; any other T gives default(T). The cast through object
        /// boxes the value so it can be cast to T.
        /// </summary>
        private T ConvertValue<T>(string value)
        {
            if (typeof(T) == typeof(bool))
            {
                return (T)GetBool(value);
            }

            if (typeof(T) == typeof(string))
            {
                return (T)(object)value;
            }

            if (typeof(T) == typeof(int))
            {
                return (T)GetInt(value);
            }

            return default(T);
        }

        private object GetBool(string value)
        {
            bool result;
            // Accepts "true" or "false" in any letter case; anything else gives false.
            return bool.TryParse(value, out result) & result;
        }

        private object GetInt(string value)
        {
            int result = NotSet;
            int.TryParse(value, out result);
            return result;
        }

        /// <summary>
        /// True once a polled MRADServer value is non-empty, and false until the first poll reply
        /// has arrived.
        /// </summary>
        private bool IsMrad => !string.IsNullOrEmpty(GetProperty<string>("MRADServer"));

        /// <summary>
        /// Returns the connection's raw zone, which may still carry the "Zone_" prefix.
        /// </summary>
        public string GetActiveZone()
        {
            return _mmsConnection.ActiveZone;
        }
    }
}
