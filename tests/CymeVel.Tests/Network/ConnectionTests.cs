/*
 * Runs the app's TCP connection code against a media server process started for each test. It
 * covers the handshake and its order, the extra MRAD handshake when the URL names an instance, and
 * matching replies to requests or timing them out. It also covers server events kept as
 * properties, reconnecting after the server drops, and a late disconnect from a replaced socket.
 * The manager and connection come from the one shared app container. Each test therefore detaches
 * its handlers and disconnects in finally, so later tests start from a disconnected state.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using CymeVel.MMS.Interfaces;
using CymeVel.MMS.Models;
using Xunit;

namespace CymeVel.Tests.Network
{
	public class ConnectionTests
	{
		/// <summary>
		/// Both objects outlive each test because they belong to the app's container; handlers
		/// added to them must be removed again.
		/// </summary>
		private readonly IMMSConnectionManager _manager = StandIn.App<IMMSConnectionManager>();
		private readonly IMMSConnection _connection = StandIn.App<IMMSConnection>();

		[Fact]
		public async Task ConnectSendsTheHandshakeInOrderAndRaisesConnectedOncePerConnect()
		{
			var refused = Stopwatch.StartNew();
			// With no server process running, the connect is refused. The stopwatch checks that
			// the failure returns quickly and does not wait out the connection's Timeout.
			Assert.False(await StandIn.Connect(), "no server yet");
			Assert.True(refused.ElapsedMilliseconds < 5000, "a refused connect ends before Timeout");

			using (var server = StandIn.MediaServer())
			{
				var connected = 0;
				var socketConnected = 0;
				EventHandler count = (s, e) => Interlocked.Increment(ref connected);
				EventHandler countSocket = (s, e) => Interlocked.Increment(ref socketConnected);
				_manager.Connected += count;
				_connection.Connected += countSocket;
				try
				{
					Assert.True(await StandIn.Connect());
					// Saw discards every printed line up to its match. Checking these lines one
					// after another therefore also checks the order they were sent in: a line sent
					// too early would be discarded while an earlier one is searched for.
					foreach (var line in new[] { "SetEncoding \"65001\"", "SetClientType \"Android\"", "SetClientVersion \"6.1.1.0\"", "SetXMLMode \"Lists\"",
						"SetHost \"10.77.0.2\"", "setoption dummy_all_tracks=false", "setoption supports_inputbox=true", "BrowseInstances", "SubscribeEvents", "GetStatus" })
						Assert.True(server.Saw("tcp <- " + line), line);
					// The manager's Connected must fire exactly once per connect; the socket-level
					// count alongside it would catch a duplicate raise.
					Assert.True(SpinWait.SpinUntil(() => _manager.HandshakeDone && connected == 1, 5000));
					Assert.Equal(1, socketConnected);

					await _manager.Disconnect();
					// A reconnect after Disconnect repeats the handshake and raises each Connected
					// event once more, for totals of two.
					Assert.True(await StandIn.Connect());
					Assert.True(server.Saw("tcp <- GetStatus"));
					Assert.True(SpinWait.SpinUntil(() => connected == 2, 5000));
					Assert.Equal(2, socketConnected);
				}
				finally
				{
					_manager.Connected -= count;
					_connection.Connected -= countSocket;
					await _manager.Disconnect();
				}
			}
		}

		[Fact]
		public async Task StatusNamingAnMradServerBringsTheMradHandshakeAndZoneEvents()
		{
			using (var server = StandIn.MediaServer())
			{
				var zones = new ConcurrentQueue<string>();
				EventHandler<string> zoneChanged = (s, zone) => zones.Enqueue(zone);
				_connection.MradZoneChanged += zoneChanged;
				try
				{
					// The instance in the query leads to SetInstance and to a second handshake
					// whose lines carry the mrad. prefix.
					Assert.True(await StandIn.Connect("?instance=Music"));
					Assert.True(server.Saw("tcp <- SetInstance \"Music\""));
					foreach (var line in new[] { "SetEncoding \"65001\"", "SetClientType \"Android\"", "SetXMLMode \"Lists\"", "SubscribeEvents", "GetStatus" })
						Assert.True(server.Saw("tcp <- mrad." + line), line);
					Assert.True(SpinWait.SpinUntil(() => _connection.IsMradStatusReceived, 5000));

					// A zone chosen on the MRAD side comes back through MradZoneChanged, and
					// ActiveZone takes the same Zone_-prefixed name.
					await _connection.SendToMRAD(MMSCommand.SetZone, "Den");
					Assert.True(SpinWait.SpinUntil(() => zones.Contains("Zone_Den"), 5000));
					Assert.Equal("Zone_Den", _connection.ActiveZone);
				}
				finally
				{
					_connection.MradZoneChanged -= zoneChanged;
					await _manager.Disconnect();
				}
			}
		}

		[Fact]
		public async Task RepliesAreMatchedToRequestsInOrderOrTimeOut()
		{
			using (var server = StandIn.MediaServer())
			{
				try
				{
					await StandIn.Connect();
					var zones = (await _connection.Request(MMSRequest.BrowseZones)).ConvertTo<ZonesResponse>();
					Assert.Equal(new[] { "Living Room", "Office" }, zones.Zones.Select(z => z.Name));
					Assert.Equal("AckPickItem Anna", (await _connection.Request(MMSRequest.AckPickItem, "Anna")).Response);

					// Stopping the server process with SIGSTOP leaves both requests unanswered.
					// The sleeps fix the send order, main first and MRAD second, so after Resume
					// each reply must reach the request it belongs to.
					server.Pause();
					var first = _connection.Request(MMSRequest.BrowseZones);
					Thread.Sleep(300);
					var second = _connection.RequestFromMRAD(MMSRequest.BrowseZones);
					Thread.Sleep(300);
					server.Resume();
					Assert.Equal("Living Room", (await first).ConvertTo<ZonesResponse>().Zones[0].Name);
					Assert.Equal("Kitchen", (await second).ConvertTo<ZonesResponse>().Zones[0].Name);

					// With a 300 ms Timeout, a request the server never answers returns a response
					// whose Error is "Response timeout", without throwing. Timeout is set back
					// because later tests share the connection.
					_connection.Timeout = 300;
					Assert.Equal("Response timeout", (await _connection.Request("BrowseNothing")).Error);
					_connection.Timeout = 16000;

					// Two identical pending requests must both be released by Disconnect.
					// WaitAll's 3 s bound is far below the restored 16 s Timeout, so a release by
					// timeout would fail the check.
					var pending = new[] { _connection.Request("BrowseNowhere"), _connection.Request("BrowseNowhere") };
					Assert.True(server.Saw("tcp <- BrowseNowhere") && server.Saw("tcp <- BrowseNowhere"), "both sent, so both waiting");
					await _manager.Disconnect();
					Assert.True(Task.WaitAll(pending, 3000), "every waiter returns when the connection goes");
				}
				finally
				{
					_connection.Timeout = 16000;
					await _manager.Disconnect();
				}
			}
		}

		[Fact]
		public async Task ServerEventsAreKeptAndRaised()
		{
			using (StandIn.MediaServer())
			{
				var status = 0;
				var ui = new ConcurrentQueue<string>();
				var xml = new ConcurrentQueue<string>();
				EventHandler statusReceived = (s, e) => Interlocked.Increment(ref status);
				EventHandler<string> uiReceived = (s, e) => ui.Enqueue(e);
				EventHandler<string> xmlReceived = (s, e) => xml.Enqueue(e);
				_connection.StatusReceived += statusReceived;
				_connection.UiXmlReceived += uiReceived;
				_connection.XmlReceived += xmlReceived;
				try
				{
					await StandIn.Connect();
					// After StatusReceived, the connection's property store is filled and is read
					// by instance id and property name.
					Assert.True(SpinWait.SpinUntil(() => status > 0, 5000));
					Assert.Equal(("Main", "Main@10.77.0.2"), (_connection.ActiveInstance, _connection.ActiveInstanceFQN));
					Assert.Equal(40, _connection.GetProperty<int>("Main", "Volume"));
					Assert.Equal("Morning Light", _connection.GetInstanceProperty<string>("MetaData4"));

					await _connection.Send(MMSCommand.SetVolume, 55);
					// The volume is read back from the stored property, so the check waits until
					// the server's event has updated it.
					Assert.True(SpinWait.SpinUntil(() => _connection.GetInstanceProperty<int>("Volume") == 55, 5000));

					await _connection.Send(MMSCommand.PlayTitle, Guid.Empty);
					Assert.True(SpinWait.SpinUntil(() => ui.Any(u => u.StartsWith("<MessageBox")), 5000));

					// A request name sent through Send instead of Request still has its XML reply
					// raised on XmlReceived.
					await _connection.Send(MMSRequest.BrowseUsers.ToString());
					Assert.True(SpinWait.SpinUntil(() => xml.Any(x => x.StartsWith("<Users")), 5000));
				}
				finally
				{
					_connection.StatusReceived -= statusReceived;
					_connection.UiXmlReceived -= uiReceived;
					_connection.XmlReceived -= xmlReceived;
					await _manager.Disconnect();
				}
			}
		}

		[Fact]
		public async Task ASendAfterAServerDropReconnectsAndDisconnectSaysExit()
		{
			var disconnected = 0;
			EventHandler<DisconnectedEventArgs> counted = (s, e) => Interlocked.Increment(ref disconnected);
			_manager.Disconnected += counted;
			try
			{
				// The server process is killed when this using ends, right after the connect, so
				// the connection sees the server drop.
				using (StandIn.MediaServer())
					await StandIn.Connect();
				Assert.True(SpinWait.SpinUntil(() => !_connection.IsConnected, 5000));

				using (var server = StandIn.MediaServer())
				{
					// Send on the dropped connection connects again, reaches the new server
					// process and completes the handshake before it returns true.
					Assert.True(await _connection.Send(MMSCommand.Play));
					Assert.True(server.Saw("tcp <- Play"));
					Assert.True(SpinWait.SpinUntil(() => _manager.HandshakeDone, 5000));

					// The count is reset so that only this Disconnect's event counts; Exit must
					// reach the server before the manager reports Disconnected.
					disconnected = 0;
					await _manager.Disconnect();
					Assert.True(server.Saw("tcp <- Exit"));
					Assert.True(SpinWait.SpinUntil(() => disconnected > 0, 5000));
					Assert.False(_manager.IsConnected);
				}
			}
			finally
			{
				_manager.Disconnected -= counted;
			}
		}

		[Fact]
		public async Task ALateDisconnectOfAReplacedSocketLeavesTheNewConnection()
		{
			using (var server = StandIn.MediaServer())
			{
				var socket = new LateSocket();
				Assert.True(await socket.Connect("10.77.0.2", 5004));
				// The inner socket object is kept so that, once it has been replaced, a disconnect
				// naming it can be replayed.
				var first = socket.Current;
				await socket.Disconnect();
				Assert.True(await socket.Connect("10.77.0.2", 5004));

				// The first socket's receive failure comes in after the new connect.
				await socket.LateDisconnect(first);
				// A disconnect for a socket that is no longer current must leave the new one
				// connected and able to send.
				Assert.True(socket.IsConnected);
				Assert.True(await socket.Send("GetStatus\r\n"));
				Assert.True(server.Saw("tcp <- GetStatus"));
				await socket.Disconnect();
			}
		}

		/// <summary>The app's socket, with the disconnect that a receive callback of a socket it already replaced makes.</summary>
		private class LateSocket : CymeVel.MMS.AutoReconnectSocket
		{
			public LateSocket() : base(Serilog.Log.Logger)
			{
			}

			/// <summary>
			/// Reads AutoReconnectSocket's private _socket field by reflection, so the field name
			/// here must match that class.
			/// </summary>
			public object Current => typeof(CymeVel.MMS.AutoReconnectSocket).GetField("_socket", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(this);

			/// <summary>
			/// Calls the base class's Disconnect overload with a given socket, using the reason a
			/// receive failure would give.
			/// </summary>
			public Task LateDisconnect(object replaced) => Disconnect((DisposableSocket)replaced, CymeVel.MMS.Enums.MMSDisconnectReason.DataReceivingFailure);
		}

		[Fact]
		public async Task GetStatusAndUnsubscribeReachBothServers()
		{
			using (var server = StandIn.MediaServer())
			{
				try
				{
					// With an instance in the URL, both the main and the mrad. sessions are set
					// up, so the manager's GetStatus and UnsubscribeEvents must reach both.
					await StandIn.Connect("?instance=Music");
					Assert.True(server.Saw("tcp <- mrad.GetStatus"));
					Assert.True(SpinWait.SpinUntil(() => _connection.IsMradStatusReceived, 5000));

					Assert.True(await _manager.GetStatus());
					foreach (var line in new[] { "SubscribeEvents", "GetStatus", "mrad.SubscribeEvents", "mrad.GetStatus" })
						Assert.True(server.Saw("tcp <- " + line), line);

					Assert.True(await _manager.UnsubscribeEvents());
					// The two lines differ: the main one sends False bare and the mrad. one sends
					// it in quotes, and each text must match exactly.
					Assert.True(server.Saw("tcp <- SubscribeEvents False"));
					Assert.True(server.Saw("tcp <- mrad.SubscribeEvents \"False\""));
				}
				finally
				{
					await _manager.Disconnect();
				}
			}
		}
	}
}
