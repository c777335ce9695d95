/*
 * Covers the REST session the app opens beside the TCP connection. On connect the session is set
 * up and polled, and PropertiesChanged reports each change with its old and new values. Commands
 * and MRAD zone changes are sent over REST, polling stops after Dispose and resumes after the
 * poller gave up, and the session moves when the instance, zone or host changes. The server
 * process prints each REST call as "rest <host> <- <line>", and Saw matches these lines in order.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CymeVel.MMS.Interfaces;
using CymeVel.MMS.Models;
using Xunit;

namespace CymeVel.Tests.Network
{
	public class RestTests
	{
		private readonly IMMSConnectionManager _manager = StandIn.App<IMMSConnectionManager>();
		private readonly IMMSConnection _connection = StandIn.App<IMMSConnection>();
		/// <summary>
		/// All three come from the one app container, so a zone change made over TCP is also seen
		/// by the REST session.
		/// </summary>
		private readonly IRESTConnection _rest = StandIn.App<IRESTConnection>();

		[Fact]
		public async Task ConnectStartsASessionWhosePollsBringTheProperties()
		{
			var changes = new ConcurrentQueue<MMSPropertyChanged>();
			// Each event carries a batch of changes; they are flattened into a queue that the
			// waits can search.
			System.EventHandler<IList<MMSPropertyChanged>> changed = (s, e) => { foreach (var c in e) changes.Enqueue(c); };
			_rest.PropertiesChanged += changed;
			using (var server = StandIn.MediaServer())
			{
				try
				{
					await StandIn.Connect();
					foreach (var line in new[] { "SetClientType jsonApi", "GetStatus", "Mrad.SubscribeEvents true" })
						Assert.True(server.Saw("rest 10.77.0.2 <- " + line), line);
					Assert.True(SpinWait.SpinUntil(() => changes.Any(c => c.Property == "PlayState" && c.Value == "1"), 5000));
					Assert.Equal("Morning Light", _rest.GetProperty<string>("MetaData4"));

					await _rest.Send(MMSCommand.SetVolume, 55);
					Assert.True(server.Saw("rest 10.77.0.2 <- SetVolume 55"));
					// The change event holds the previous value too: 40 before and 55 after.
					Assert.True(SpinWait.SpinUntil(() => changes.Any(c => c.Property == "Volume" && c.OldValue == "40" && c.Value == "55"), 5000));
					Assert.Equal(55, _rest.GetProperty<int>("Volume"));

					await _rest.SendToMRAD(MMSCommand.SetZone, "Den");
					Assert.True(server.Saw("rest 10.77.0.2 <- MRAD.SetZone Den"));
				}
				finally
				{
					_rest.PropertiesChanged -= changed;
					await _manager.Disconnect();
				}
			}
		}

		[Fact]
		public async Task AnMradZoneChangeSelectsTheZoneAndItsSourceOnce()
		{
			using (var server = StandIn.MediaServer())
			{
				try
				{
					await StandIn.Connect("?instance=Music");
					// Both sides must be ready before the zone change: MRADServer in the REST
					// store, and the MRAD status on the TCP connection.
					Assert.True(SpinWait.SpinUntil(() => _rest.GetProperty<string>("MRADServer") == "Amp1" && _connection.IsMradStatusReceived, 5000));

					// The zone is changed over TCP. The REST session follows by selecting the zone
					// and its source and then asking for both statuses.
					await _connection.SendToMRAD(MMSCommand.SetZone, "Den");
					foreach (var line in new[] { "MRAD.SetZone Den", "MRAD.SetSource", "MRAD.GetStatus", "GetStatus" })
						Assert.True(server.Saw("rest 10.77.0.2 <- " + line), line);
					Assert.Equal("Den", _rest.GetCurrentZone);

					// The same zone reported again is not selected again.
					await _connection.SendToMRAD(MMSCommand.GetStatus);
					Assert.True(server.Saw("tcp <- mrad.GetStatus"));
					// This waits 3 s for a line that must not appear. Saw has already taken the
					// lines up to mrad.GetStatus, so only later REST calls are searched.
					Assert.False(server.Saw("rest 10.77.0.2 <- MRAD.SetSource", 3000));
				}
				finally
				{
					await _manager.Disconnect();
				}
			}
		}

		[Fact]
		public async Task ADisposedSessionStopsPolling()
		{
			using (StandIn.MediaServer())
			{
				try
				{
					await StandIn.Connect();
					Assert.True(SpinWait.SpinUntil(() => _rest.GetProperty<int>("Volume") == 40, 5000));

					((CymeVel.MMS.RESTConnection)_rest).Dispose();
					// The session was disposed on the line above. The TCP store still moves to 55,
					// but after 1.5 s the REST store must still hold the last polled 40.
					await _connection.Send(MMSCommand.SetVolume, 55);
					Assert.True(SpinWait.SpinUntil(() => _connection.GetInstanceProperty<int>("Volume") == 55, 5000));
					Thread.Sleep(1500);
					Assert.Equal(40, _rest.GetProperty<int>("Volume"));
				}
				finally
				{
					await _manager.Disconnect();
					// The disposed session belongs to this app, so the app is closed and the next
					// App call builds a new container.
					StandIn.CloseApp();
				}
			}
		}

		[Fact]
		public async Task PollingResumesOnConnectAfterThePollerGaveUp()
		{
			using (StandIn.MediaServer())
			{
				await StandIn.Connect();
				Assert.True(SpinWait.SpinUntil(() => _rest.GetProperty<string>("InstanceName") == "Main", 5000));
				await _manager.Disconnect();
			}
			// Once the server is gone, the poller stops within 8 s and its properties read null.
			// The connect below must start polling again.
			Assert.True(SpinWait.SpinUntil(() => _rest.GetProperty<string>("InstanceName") == null, 8000), "the poller gives up on a server that is gone");

			using (StandIn.MediaServer())
			{
				await StandIn.Connect();
				Assert.True(SpinWait.SpinUntil(() => _rest.GetProperty<string>("InstanceName") == "Main", 5000));
				await _manager.Disconnect();
			}
		}

		[Fact]
		public async Task ChangeInstanceAndZoneAndARedirectMoveTheSession()
		{
			using (var server = StandIn.MediaServer())
			{
				try
				{
					await StandIn.Connect();
					Assert.True(SpinWait.SpinUntil(() => _rest.GetProperty<string>("InstanceName") == "Main", 5000));

					// Changing the instance sends SetInstance and then GetStatus over REST; the
					// Music instance reports an MRAD server, Amp1.
					await _rest.ChangeInstance("Music");
					Assert.True(server.Saw("rest 10.77.0.2 <- SetInstance Music"));
					Assert.True(server.Saw("rest 10.77.0.2 <- GetStatus"));
					Assert.True(SpinWait.SpinUntil(() => _rest.GetProperty<string>("MRADServer") == "Amp1", 5000));

					await _rest.ChangeZone("Den");
					Assert.True(server.Saw("rest 10.77.0.2 <- MRAD.SetZone Den"));
					Assert.True(server.Saw("rest 10.77.0.2 <- MRAD.GetStatus"));
					Assert.Equal("Den", _rest.GetCurrentZone);

					await _rest.ChangeInstance("Main");
					Assert.True(SpinWait.SpinUntil(() => _rest.GetProperty<string>("MRADServer") == "", 5000));
					await _connection.Request(MMSRequest.SetInstance, "Patio");
					Assert.True(server.Saw("rest 10.77.0.2 <- SetInstance Patio@127.0.0.1"));
					Assert.True(server.Saw("rest 127.0.0.1 <- SetClientType jsonApi"));
					Assert.True(server.Saw("rest 127.0.0.1 <- SetInstance Patio@127.0.0.1"));
					Assert.True(SpinWait.SpinUntil(() => _rest.GetProperty<string>("InstanceName") == "Patio", 5000));
					Assert.Equal("127.0.0.1", _rest.GetProperty<string>("IP4List"));

					await _rest.ChangeInstance("Music@10.77.0.2");
					Assert.True(server.Saw("rest 127.0.0.1 <- SetInstance Music@10.77.0.2"));
					Assert.True(server.Saw("rest 10.77.0.2 <- SetInstance Music@10.77.0.2"), "the redirect selects the instance asked for");
					Assert.True(SpinWait.SpinUntil(() => _rest.GetProperty<string>("InstanceName") == "Music", 5000));
				}
				finally
				{
					await _manager.Disconnect();
				}
			}
		}
	}
}
