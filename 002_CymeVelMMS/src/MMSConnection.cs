/*
 * Runs a line-based text protocol over an auto-reconnecting socket and pairs each outgoing request
 * with its reply. Outgoing text is formatted and sent with CRLF. Incoming bytes are decoded as
 * UTF-8 and split into lines, and each finished line goes to ProcessData. A line that parses as an
 * event is stored per id and property in _properties, updates the active ids and may raise
 * EventReceived. Any other line is matched by reply key to a waiter that Request queued before
 * sending, and that waiter is woken. A socket disconnect clears the buffer, the stored properties,
 * the waiters and most active ids.
 */
using Serilog;
using Serilog.MMS;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using CymeVel.MMS.Enums;
using CymeVel.MMS.Interfaces;
using CymeVel.MMS.Models;
using CymeVel.MMS.Utils;

namespace CymeVel.MMS
{
	public class MMSConnection : IMMSConnection
	{
		/// <summary>
		/// One waiter per Request call. Monitor starts unsignaled, so WaitOne blocks until
		/// ProcessData stores Response and sets it, ClearPendingRequest sets it with Response left
		/// null, or Timeout passes.
		/// </summary>
		private class PendingRequest
		{
			public MMSResponse Response { get; set; }
			public AutoResetEvent Monitor { get; set; } = new AutoResetEvent(false);
		}

		/// <summary>
		/// Maps property name to the latest string value received for one event id.
		/// </summary>
		private class InstanceProperties : ConcurrentDictionary<string, string>
		{
			/* Left empty */
		}

		/// <summary>
		/// The int that GetProperty returns when the instance or the key has not been stored.
		/// </summary>
		private const int NotSet = -1;

		/// <summary>
		/// Appended to every outgoing line. Incoming text is split on NewLineChar, and a piece that
		/// ends in ReturnCharString counts as a complete line.
		/// </summary>
		private const string NewLine = "\r\n";
		private const string ReturnCharString = "\r";
		private const char NewLineChar = '\n';
		/// <summary>
		/// A received line starting with this character is treated as an XML reply, and its key is
		/// read from the XML.
		/// </summary>
		private const char XMLStartChar = '<';

		private const string AckPickItem = "AckPickItem";
		private const string PickListResponseName = "PickList";

		private const string CouldNotSendRequestError = "Could not send request";
		private const string ResponseTimeoutError = "Response timeout";
		private const string UnexpectedError = "Unexpected error occurred: {0}";

		private const string GetStatusKey = "GetStatus";
		private const string ActiveSourceKey = "ActiveSource";
		private const string ActiveZoneKey = "ActiveZone";

		private const string MradPrefix = "mrad.";
		private const string ReceivedLogPrefix = "CYMEVEL RECEIVED: ";
		private const string SendingLogPrefix = "CYMEVEL SENDING: ";

		private const string UiKey = "UI";
		private const string InstanceKey = "Instance";
		private const string MRADSourceKey = "MRADSource";
		private const string InstanceGroupName = "instanceName";

		/// <summary>
		/// Captures the quoted text after Instance, non-greedily; for example Instance "Kitchen"
		/// yields Kitchen.
		/// </summary>
		private static readonly string InstanceRegex = "Instance \"(?<instanceName>.*?)\"";

		private const string InstanceQualifiedOriginalNameKey = "InstanceQualifiedOriginalName";
		private const string MCSInstanceKey = "MCSInstance";

		/// <summary>
		/// True for 10 seconds after each SocketConnected.
		/// </summary>
		private bool justConnected = false;
		private readonly IAutoReconnectSocket _socket;
		private readonly ILogger _logger;

		/// <summary>
		/// Prefixes stripped from a request name to form its reply key, so SetVolume waits under
		/// Volume and BrowseTitles under Titles.
		/// </summary>
		private readonly string[] commandKeyWords = new string[] { "Browse", "Set" };
		/// <summary>
		/// Reply names that may answer a queued ackPickItem request when no waiter is queued under
		/// their own name.
		/// </summary>
		private readonly string[] possibleAckPickItemResponses = new string[] { PickListResponseName, "SearchGlobal" };
		/// <summary>
		/// Request names whose reply carries another name. These are checked before prefix
		/// stripping, so BrowsePresets waits for Favorites, not Presets.
		/// </summary>
		private readonly Dictionary<string, string> requestResponseNameMapping = new Dictionary<string, string>()
		{
			{ "BrowseRadioSource", PickListResponseName },
			{ "Back", PickListResponseName },
			{ "BrowsePresets", "Favorites" },
			{ "BrowseAllSources", "Sources" },
			{ "BrowseServiceAccountsGrouped", "Services" },
			{ "BrowseServicesMenu", "Services" },
			{ "SeeAll", PickListResponseName },
			{ "BrowsePlayHistory", "PlayHistory" },
			{ "BrowseFavoritesAll", "FavoritesByType" },
			{ "BrowseFavoriteArtists", "FavoritesByType" },
			{ "BrowseFavoriteAlbums", "FavoritesByType" },
			{ "BrowseFavoriteSongs", "FavoritesByType" },
			{ "BrowseAllFavorites", "Favorites" },
			{ "RecallPreset", "PlayTitle" },
			{ "BrowseRecent", PickListResponseName },
			{ "BrowseNowPlayingActivities", "Activities" },
			{ "AddServiceAccount", "AddServiceAccount" },
			{ "SearchForService", PickListResponseName },
		};

		/// <summary>
		/// Holds MaxValue while not connected. It is set in SocketConnected and reset when the
		/// connection is lost or the socket disconnects.
		/// </summary>
		public DateTime ConnectedSince { get; private set; } = DateTime.MaxValue;

		/// <summary>
		/// Milliseconds that each Request waits for its reply.
		/// </summary>
		public int Timeout { get; set; } = 16000;

		#region Events

		public event EventHandler<MMSEvent> EventReceived;
		public event EventHandler Connected;
		public event EventHandler<DisconnectedEventArgs> Disconnected;
		public event EventHandler ConnectionLost;
		public event EventHandler StatusReceived;
		public event EventHandler MradStatusReceived;
		public event EventHandler<string> MradZoneChanged;

		public event EventHandler<string> XmlReceived;
		public event EventHandler<string> UiXmlReceived;

		#endregion

		#region Properties

		/// <summary>
		/// Set from an Instance line in ProcessData or from a non-MRAD GetStatus event, and cleared
		/// on disconnect.
		/// </summary>
		public string ActiveInstance { get; protected set; }
		public string ActiveInstanceFQN { get; protected set; }
		public string ActiveInstanceMRADSource { get; protected set; }
		public string AmplifierName { get; protected set; }
		public string ActiveSource { get; protected set; }
		public string ActiveZone { get; protected set; }

		public bool IsConnected { get { return _socket.IsConnected; } }

		public bool IsJustConnected { get => justConnected; }
		/// <summary>
		/// True once a GetStatus value has been stored under the id of the active instance.
		/// </summary>
		public bool IsStatusReceived
		{
			get
			{
				return !string.IsNullOrWhiteSpace(ActiveInstance) && GetProperty<string>(ActiveInstance, GetStatusKey) != null;
			}
		}

		public bool IsMradStatusReceived
		{
			get
			{
				return !string.IsNullOrWhiteSpace(AmplifierName) && GetProperty<string>(AmplifierName, GetStatusKey) != null;
			}
		}

		#endregion

		/// <summary>
		/// Waiters are keyed by the reply name from GetCommandKey and queued oldest first. Keys
		/// ignore case, so an ackPickItem waiter is found under AckPickItem and the other way round.
		/// </summary>
		private Dictionary<string, LinkedList<PendingRequest>> _pendingRequests = new Dictionary<string, LinkedList<PendingRequest>>(StringComparer.OrdinalIgnoreCase);

		/// <summary>
		/// Keyed first by event id, then by property name. SetNewValue fills it and
		/// SocketDisconnected clears it.
		/// </summary>
		private ConcurrentDictionary<string, InstanceProperties> _properties = new ConcurrentDictionary<string, InstanceProperties>();

		/// <summary>
		/// Holds a trailing partial line between socket chunks.
		/// </summary>
		private StringBuilder _receivedData = new StringBuilder();

		/// <summary>
		/// Serializes reply matching in ProcessData; the other two objects guard _receivedData and
		/// _pendingRequests.
		/// </summary>
		private object _processRequestSyncObj = new object();
		private object _receivedDataSyncObj = new object();
		private object _requestSyncObj = new object();

		/// <summary>
		/// Subscribes to the same five socket events that Dispose later unsubscribes before
		/// disposing the socket.
		/// </summary>
		public MMSConnection(IAutoReconnectSocket socket, ILogger logger)
		{
			_logger = logger;

			_socket = socket;
			_socket.DataReceived += SocketDataReceived;
			_socket.Disconnected += SocketDisconnected;
			_socket.Connected += SocketConnected;
			_socket.ConnectionLost += SocketConnectionLost;
			_socket.Reconnecting += SocketReconnecting;
		}

		public virtual void Dispose()
		{
			_socket.DataReceived -= SocketDataReceived;
			_socket.Disconnected -= SocketDisconnected;
			_socket.Connected -= SocketConnected;
			_socket.ConnectionLost -= SocketConnectionLost;
			_socket.Reconnecting -= SocketReconnecting;

			_socket.Dispose();
		}

		/// <summary>
		/// Each connect, and each reconnect of the socket, raises Connected once through SocketConnected.
		/// </summary>
		public async Task<bool> Connect(string host, int port)
		{
			return await _socket.Connect(host, port);
		}

		public async Task Disconnect()
		{
			await _socket.Disconnect();
		}

		/// <summary>
		/// The mrad. prefix is added before Send formats the arguments, so placeholders in command
		/// still apply.
		/// </summary>
		public async Task<bool> SendToMRAD(string command, params object[] args)
		{
			return await Send(MradPrefix + command, args);
		}

		public async Task<bool> SendToMRAD(MMSCommand command, params object[] args)
		{
			return await Send(MradPrefix + MMSUtils.ComposeCommand(command, args));
		}

		public async Task<MMSResponse> RequestFromMRAD(string request, params object[] args)
		{
			return await Request(MradPrefix + request, args);
		}

		public async Task<MMSResponse> RequestFromMRAD(MMSRequest request, params object[] args)
		{
			return await Request(MradPrefix + MMSUtils.ComposeRequest(request, args));
		}

		/// <summary>
		/// Returns whatever the socket's Send reports; no reply is awaited.
		/// </summary>
		public async Task<bool> Send(MMSCommand command, params object[] args)
		{
			var composedCommand = MMSUtils.ComposeCommand(command, args);
			_logger.Debug(SendingLogPrefix + composedCommand);

			return await _socket.Send(composedCommand + NewLine);
		}

		public async Task<bool> Send(string command, params object[] args)
		{
			// Formats only when arguments are given, so braces in a bare command are sent as
			// written.
			var composedCommand = (args != null && args.Length > 0) ? string.Format(command, args) : command;
			_logger.Debug(SendingLogPrefix + composedCommand);

			return await _socket.Send(composedCommand + NewLine);
		}

		public async Task<bool> SendPreformatted(MMSCommand command, string parameter)
		{
			// The parameter is sent exactly as given after a single space, with no formatting.
			var composedCommand = command.ToString() + ' ' + parameter;
			_logger.Debug(SendingLogPrefix + composedCommand);

			return await _socket.Send(composedCommand + NewLine);
		}

		/// <summary>
		/// Runs on the thread pool because WaitOne blocks. The key comes from the first word of the
		/// unformatted request, so "mrad.BrowsePresets {0}" waits under Favorites. The waiter is
		/// queued before sending so a fast reply finds it, and the finally block removes it on
		/// every path.
		/// </summary>
		public async Task<MMSResponse> Request(string request, params object[] args)
		{
			return await Task.Run(async () =>
			{
				var response = new PendingRequest();
				var key = GetCommandKey(request);
				var formattedRequest = (args != null && args.Length > 0) ? string.Format(request, args) : request;

				AddPendingRequest(key, response);

				try
				{
					_logger.Debug(SendingLogPrefix + formattedRequest);
					if (await _socket.Send(formattedRequest + NewLine))
					{
						// Also returns true when ClearPendingRequest wakes the waiter on
						// disconnect, and in that case the returned Response is null.
						if (response.Monitor.WaitOne(Timeout))
						{
							return response.Response;
						}
						else
						{
							_logger.InContext("Request").Warning("Server response timeout: {0}", formattedRequest);
							return new MMSResponse(_logger) { Error = ResponseTimeoutError };
						}
					}
					else
					{
						_logger.InContext("Request").Warning("Could not send server request: {0}", formattedRequest);
						return new MMSResponse(_logger) { Error = CouldNotSendRequestError };
					}
				}
				catch (Exception e)
				{
					_logger.InContext("Request").Error(e, "Exception while sending server request: {0}", formattedRequest);
					return new MMSResponse(_logger) { Error = string.Format(UnexpectedError, e.Message) };
				}
				finally
				{
					RemovePendingRequest(key, response);
				}
			});
		}

		public async Task<MMSResponse> Request(MMSRequest request, params object[] args)
		{
			return await Request(MMSUtils.ComposeRequest(request, args));
		}

		/// <summary>
		/// Reads from ActiveInstance, so it gives the missing-value result while no instance is
		/// active.
		/// </summary>
		public T GetInstanceProperty<T>(string key)
		{
			return GetProperty<T>(ActiveInstance, key);
		}

		public T GetProperty<T>(string instance, string key)
		{
			string value = null;
			if (instance == null || !_properties.TryGetValue(instance, out InstanceProperties props) || !props.TryGetValue(key, out value))
			{
				// For example, a missing int gives NotSet, a missing string gives null and a
				// missing bool gives false.
				return typeof(T) == typeof(int) ? (T)(object)NotSet : default(T);
			}

			return ConvertValue<T>(value);
		}

		/// <summary>
		/// An event line is handled only as an event and never completes a request. Every other
		/// line is tried against the queued waiters.
		/// </summary>
		protected void ProcessData(string data)
		{
			_logger.Debug(ReceivedLogPrefix + data);

			var mmsEvent = MMSResponseParser.ParseEvent(data);
			if (mmsEvent != null)
			{
				OnEventReceived(mmsEvent);
				return;
			}

			if (data.StartsWith(InstanceKey, StringComparison.Ordinal))
			{
				var match = Regex.Match(data, InstanceRegex);
				if (match.Success)
				{
					ActiveInstance = match.Groups[InstanceGroupName].Value;
					// Read from values already stored for the new instance, so it can be null. The
					// line then goes on to reply matching.
					ActiveInstanceFQN = GetInstanceProperty<string>(InstanceQualifiedOriginalNameKey);
				}
			}

			var isXmlResponse = data.StartsWith(MMSConnection.XMLStartChar.ToString(), StringComparison.Ordinal);

			var receivedKey = isXmlResponse ? MMSResponseParser.GetCommandKeyFromXML(data) : MMSResponseParser.GetCommandKeyFromConfirmation(data);

			lock (_processRequestSyncObj)
			{
				PendingRequest request = null;

				if (!isXmlResponse)
				{
					// A non-XML AckPickItem confirmation keeps the oldest ackPickItem waiter as a
					// fallback. If none is queued, the line is dropped.
					if (receivedKey == MMSConnection.AckPickItem)
					{
						request = GetPendingRequest(MMSRequest.ackPickItem.ToString());
						if (request == null)
						{
							return;
						}
					}
				}

				// Lookup order is a waiter under the received key, then for PickList or
				// SearchGlobal the oldest AckPickItem waiter, then the fallback above. For
				// example, an XML PickList reply with only an ackPickItem request queued answers
				// that request.
				var r = GetPendingRequest(receivedKey);
				if (r == null)
				{
					r = possibleAckPickItemResponses.Contains(receivedKey) ? GetPendingRequest(AckPickItem) : null;
					r = r ?? request;
				}

				request = r;

				if (request != null)
				{
					_logger.InContext("ProcessData").Information("Received response for a pending request: key={0}", receivedKey);

					// Removes the waiter only from the list of the received key. A waiter found
					// under AckPickItem stays queued there until the finally block in Request
					// removes it.
					RemovePendingRequest(receivedKey, request);

					// Response is stored before Set, so the woken Request returns it.
					request.Response = new MMSResponse(_logger) { Response = data };
					request.Monitor.Set();

					return;
				}

				// An XML line that no waiter claims is raised as XmlReceived. An unclaimed non-XML
				// line is only logged.
				if (isXmlResponse)
				{
					XmlReceived?.Invoke(this, data);
				}
			}
		}

		/// <summary>
		/// Example: "mrad.BrowsePresets 2" gives first word "mrad.BrowsePresets", then
		/// "BrowsePresets", then the mapped "Favorites". "ackPickItem 3" matches neither the
		/// mapping nor a prefix and stays "ackPickItem".
		/// </summary>
		private string GetCommandKey(string command)
		{
			var index = command.IndexOf(' ');
			command = index != -1 ? command.Substring(0, index) : command;
			if (command.StartsWith(MradPrefix, StringComparison.Ordinal))
			{
				command = command.Substring(MradPrefix.Length);
			}

			if (requestResponseNameMapping.ContainsKey(command))
			{
				return requestResponseNameMapping[command];
			}

			foreach (var word in commandKeyWords)
			{
				if (command.StartsWith(word, StringComparison.Ordinal))
				{
					return command.Substring(word.Length);
				}
			}

			return command;
		}

		/// <summary>
		/// The listed types and properties are raised even when their value did not change.
		/// SetActiveIds runs whether or not the event is raised.
		/// </summary>
		private void OnEventReceived(MMSEvent mmsEvent)
		{
			var updateReceived = SetNewValue(mmsEvent);
			var shouldProcessEvent = updateReceived ||
									 mmsEvent.Type == MMSEventType.SourceName ||
									 mmsEvent.Type == MMSEventType.SourceIcon ||
									 mmsEvent.Type == MMSEventType.StateChanged ||
								    (mmsEvent.Type == MMSEventType.ReportState && mmsEvent.Property == "ZoneGroupName") ||
								    (mmsEvent.Type == MMSEventType.ReportState && mmsEvent.Property == "InstanceName") ||
								    (mmsEvent.Type == MMSEventType.ReportState && mmsEvent.Property == "ScenesChanged");
			SetActiveIds(mmsEvent);
			if (shouldProcessEvent)
			{
				EventReceived?.Invoke(this, mmsEvent);
			}
		}

		/// <summary>
		/// Stores the value and returns whether it differs from the previous one; for example,
		/// Volume 10 followed by Volume 10 returns false the second time. OldValue is overwritten
		/// only when the property was stored before.
		/// </summary>
		private bool SetNewValue(MMSEvent mmsEvent)
		{
			if (!_properties.ContainsKey(mmsEvent.Id))
			{
				_properties[mmsEvent.Id] = new InstanceProperties();
			}

			if (_properties[mmsEvent.Id].ContainsKey(mmsEvent.Property))
			{
				mmsEvent.OldValue = _properties[mmsEvent.Id][mmsEvent.Property];
			}

			_properties[mmsEvent.Id][mmsEvent.Property] = mmsEvent.Value;
			return mmsEvent.OldValue != mmsEvent.Value;
		}

		/// <summary>
		/// Only the first matching branch runs, so an ActiveSource event never reaches the later
		/// checks. A GetStatus event has already been stored by SetNewValue, so the instance
		/// properties read here include it.
		/// </summary>
		private void SetActiveIds(MMSEvent mmsEvent)
		{
			if (mmsEvent.Property == ActiveSourceKey)
			{
				ActiveSource = mmsEvent.Value;
				return;
			}

			if (mmsEvent.MRAD == false && mmsEvent.Property == UiKey)
			{
				UiXmlReceived?.Invoke(this, mmsEvent.Value);
				return;
			}

			if (mmsEvent.MRAD == false && mmsEvent.Property == GetStatusKey)
			{
				ActiveInstance = mmsEvent.Id;
				ActiveInstanceFQN = GetInstanceProperty<string>(InstanceQualifiedOriginalNameKey);
				ActiveInstanceMRADSource = GetInstanceProperty<string>(MRADSourceKey);

				StatusReceived?.Invoke(this, EventArgs.Empty);
				return;
			}

			// A blank value leaves ActiveInstanceFQN unchanged and falls through to the later
			// checks.
			if (((mmsEvent.MRAD == false && mmsEvent.Property == InstanceQualifiedOriginalNameKey)
				|| (mmsEvent.MRAD && mmsEvent.Property == MCSInstanceKey))
				&& !string.IsNullOrWhiteSpace(mmsEvent.Value))
			{
				ActiveInstanceFQN = mmsEvent.Value;
				return;
			}

			if (mmsEvent.MRAD && mmsEvent.Property == GetStatusKey)
			{
				AmplifierName = mmsEvent.Id;

				MradStatusReceived?.Invoke(this, EventArgs.Empty);
				return;
			}

			if (mmsEvent.MRAD && mmsEvent.Property == ActiveZoneKey)
			{
				ActiveZone = mmsEvent.Value;
				MradZoneChanged?.Invoke(this, mmsEvent.Value);
			}
		}

		/// <summary>
		/// Only bool, string and int are converted; any other T gives its default.
		/// </summary>
		private T ConvertValue<T>(string value)
		{
			if (typeof(T) == typeof(bool))
			{
				return (T)GetBool(value);
			}
			else if (typeof(T) == typeof(string))
			{
				return (T)(object)value;
			}
			else if (typeof(T) == typeof(int))
			{
				return (T)GetInt(value);
			}
			else
			{
				return default(T);
			}
		}

		private object GetBool(string value)
		{
			// Any text that does not parse as a bool gives false.
			return Boolean.TryParse(value, out bool val) && val;
		}

		private object GetInt(string value)
		{
			int val = NotSet;
			Int32.TryParse(value, out val);

			return val;
		}

		/// <summary>
		/// Worked example: the chunk "A\r\nB" processes A and buffers B. A next chunk "C\r\n"
		/// rebuilds "BC\r", which is processed as BC. ProcessData runs outside the buffer lock.
		/// </summary>
		private void SocketDataReceived(object sender, DataReceivedEventArgs e)
		{
			var fullLines = new string[0];

			lock (_receivedDataSyncObj)
			{
				_receivedData.Append(Encoding.UTF8.GetString(e.Data, 0, e.Length));
				fullLines = _receivedData.ToString().Split(new char[] { NewLineChar }, StringSplitOptions.RemoveEmptyEntries);
				_receivedData.Clear();
			}

			foreach (var line in fullLines.Where(x => !string.IsNullOrWhiteSpace(x)))
			{
				if (line.EndsWith(ReturnCharString, StringComparison.Ordinal))
				{
					ProcessData(line.Substring(0, line.Length - 1));
				}
				else
				{
					lock (_receivedDataSyncObj)
					{
						_receivedData.Append(line);
					}
				}
			}
		}

		/// <summary>
		/// Waking every waiter makes pending Request calls return at once with a null response.
		/// </summary>
		private void SocketDisconnected(object sender, DisconnectedEventArgs e)
		{
			lock (_receivedDataSyncObj)
			{
				_receivedData.Clear();
			}
			_logger.InContext("SocketDisconnected").Debug("ReceivedData buffer cleared");

			_properties.Clear();
			ClearPendingRequest();
			ActiveInstance = null;
			ActiveInstanceFQN = null;
			AmplifierName = null;
			ActiveSource = null;
			ConnectedSince = DateTime.MaxValue;

			Disconnected?.Invoke(this, e);
		}

		private void SocketConnected(object sender, EventArgs e)
		{
			_logger.InContext("SocketConnected").Debug("Socket connected");
			ConnectedSince = DateTime.Now;
			Connected?.Invoke(this, EventArgs.Empty);

			// The flag goes back to false after 10 seconds, whatever happens to the connection
			// meanwhile.
			Task.Run(async () =>
			{
				justConnected = true;
				await Task.Delay(10000);
				justConnected = false;
			});
		}

		/// <summary>
		/// Unlike a disconnect, this keeps the stored properties and queued waiters.
		/// </summary>
		private void SocketConnectionLost(object sender, EventArgs e)
		{
			_logger.InContext("SocketConnectionLost").Debug("Socket connection lost");
			ConnectedSince = DateTime.MaxValue;
			ConnectionLost?.Invoke(this, EventArgs.Empty);
		}

		/// <summary>
		/// Raises ConnectionLost but leaves ConnectedSince as it is.
		/// </summary>
		private void SocketReconnecting(object sender, EventArgs e)
		{
			_logger.InContext("SocketReconnecting").Debug("Socket reconnecting");
			ConnectionLost?.Invoke(this, EventArgs.Empty);
		}

		/// <summary>
		/// AddLast together with First in GetPendingRequest answers waiters of one key oldest
		/// first.
		/// </summary>
		private void AddPendingRequest(string key, PendingRequest request)
		{
			lock (_requestSyncObj)
			{
				if (!_pendingRequests.ContainsKey(key))
				{
					_pendingRequests[key] = new LinkedList<PendingRequest>();
				}

				_pendingRequests[key].AddLast(request);
			}

			_logger.InContext("AddPendingRequest").Debug("Added pending request: {0}", key);
		}

		private void RemovePendingRequest(string key, PendingRequest request)
		{
			lock (_requestSyncObj)
			{
				if (_pendingRequests.ContainsKey(key))
				{
					_pendingRequests[key].Remove(request);
					// Dropping empty lists keeps every stored list non-empty, so GetPendingRequest
					// can read First.Value after a ContainsKey check.
					if (_pendingRequests[key].Count == 0)
					{
						_pendingRequests.Remove(key);
					}

					_logger.InContext("RemovePendingRequest").Debug("Removed pending request: {0}", key);
				}
			}
		}

		private PendingRequest GetPendingRequest(string key)
		{
			lock (_requestSyncObj)
			{
				return _pendingRequests.ContainsKey(key) ? _pendingRequests[key].First.Value : null;
			}
		}

		/// <summary>
		/// Sets each waiter rather than only dropping it, so a blocked Request returns instead of
		/// hanging until Timeout.
		/// </summary>
		private void ClearPendingRequest()
		{
			lock (_requestSyncObj)
			{
				foreach (var searchResult in _pendingRequests)
				{
					var pendingRequest = searchResult.Value;
					// Every waiter of each key is woken, so none waits until Timeout.
					foreach (var waiter in pendingRequest)
					{
						waiter.Monitor.Set();
					}
					pendingRequest.Clear();
				}

				_pendingRequests.Clear();
			}

			_logger.InContext("ClearPendingRequest").Debug("PendingRequests cleared");
		}
	}
}
