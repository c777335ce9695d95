using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Android;
using Android.App;
using Android.Content;
using Android.Media;
using Android.Media.Session;
using Android.Net.Wifi;
using CymeVel.Droid.SystemAudioControls;
using CymeVel.MMS.Interfaces;
using CymeVel.MMS.Models;
using CymeVel.Tests.Network;
using Xunit;

namespace CymeVel.Tests.App
{
	/// <summary>The system audio controls, with the app connected to the media-server stand-in.</summary>
	public class AudioControlsTests
	{
		/// <summary>
		/// This is null while nothing is posted under Consts.NotificationId. It is read again at
		/// each use because the service replaces the notification as the state changes.
		/// </summary>
		private static Notification Shown => NotificationManager.FromContext(Application.Context).Get(Consts.NotificationId);

		public AudioControlsTests()
		{
			// xUnit makes a new instance for each test, so every test starts with the app closed.
			StandIn.CloseApp();
		}

		[Fact]
		public async Task NowPlayingReachesTheSessionAndNotificationWhoseActionsReachTheServer()
		{
			using (var server = StandIn.MediaServer())
			{
				// The first poll holds two statuses (the session's handshake and the instance it follows), so two TrackTime entries.
				await StandIn.Connect();
				// The cover is set only after its own download, so the test waits up to five
				// seconds instead of checking at once.
				Assert.True(SpinWait.SpinUntil(() => Shown?.LargeIcon?.Width == 4, 5000), "notification with the server's cover");
				Assert.Equal(("Morning Light", "The Harbour - Tides"), (Shown.Title, Shown.Text));
				// With the first title stopped there are two actions; after SkipNext a Previous
				// action is added, giving the three checked below.
				Assert.Equal(new[] { "Play", "Next" }, Shown.Actions.Select(a => a.Title));
				Assert.Equal("Elapsed time • 00:00", Shown.SubText);
				Assert.True(MediaSession.Current.Active);
				Assert.Equal("Morning Light", MediaSession.Current.Controller.Metadata.GetString(MediaMetadata.MetadataKeyTitle));

				// The last action is Next, and the REST request it sends is printed with the
				// address it arrived on.
				Shown.Actions.Last().ActionIntent.Send();
				Assert.True(server.Saw("rest 10.77.0.2 <- SkipNext"));
				Assert.True(SpinWait.SpinUntil(() => Shown?.Title == "Low Water", 5000));
				Assert.Equal(new[] { "Previous", "Play", "Next" }, Shown.Actions.Select(a => a.Title));

				// In the three-action layout, index 1 is the Play/Pause toggle.
				Shown.Actions[1].ActionIntent.Send();
				Assert.True(server.Saw("rest 10.77.0.2 <- Play"));
				Assert.True(SpinWait.SpinUntil(() => Shown?.Actions[1].Title == "Pause", 5000));
				// While playing, the notification shows a running chronometer, so the subtext
				// drops the "• 00:00" time.
				Assert.True(Shown.UsesChronometer);
				Assert.Equal("Elapsed time", Shown.SubText);
				Assert.Equal(PlaybackStateCode.Playing, MediaSession.Current.Controller.PlaybackState.State);

				// The tap on the notification brings back the running MainActivity, as its SingleTop launch mode says.
				var manager = StandIn.App<IMMSConnectionManager>();
				Shown.ContentIntent.Send();
				// RunPending runs the queued activity launch that the content intent started.
				Host.RunPending();
				Assert.Single(Host.Activities.OfType<CymeVel.Droid.MainActivity>());
				Assert.Same(manager, StandIn.App<IMMSConnectionManager>());
				await manager.Disconnect();
			}
		}

		[Fact]
		public async Task IntentsAndTransportControlsBecomeCommandsAndDeleteStopsTheServiceAndItsWifiLock()
		{
			using (var server = StandIn.MediaServer())
			{
				await StandIn.Connect();
				// Each service action is sent as an Intent to StartService; the second item is the
				// text the server prints for it.
				foreach (var (action, command) in new[] { (Consts.ActionTogglePlayback, "PlayPause"), (Consts.ActionPlay, "Play"), (Consts.ActionPause, "Pause"),
					(Consts.ActionStop, "Stop"), (Consts.ActionNext, "SkipNext"), (Consts.ActionPrevious, "SkipPrevious") })
				{
					Application.Context.StartService(new Intent(action));
					Assert.True(server.Saw("rest 10.77.0.2 <- " + command), command);
				}

				var controls = MediaSession.Current.Controller.GetTransportControls();
				// The session's transport controls must map to the same commands as the intents.
				foreach (var (press, command) in new (Action, string)[] { (controls.Play, "Play"), (controls.Pause, "Pause"), (controls.Stop, "Stop"),
					(controls.SkipToNext, "SkipNext"), (controls.SkipToPrevious, "SkipPrevious") })
				{
					press();
					Assert.True(server.Saw("rest 10.77.0.2 <- " + command), command);
				}

				var wifi = (WifiManager)Application.Context.GetSystemService(Context.WifiService);
				// While the service runs it holds a Wi-Fi lock.
				Assert.Contains(wifi.Locks, l => l.IsHeld);
				var session = MediaSession.Current;
				Assert.True(SpinWait.SpinUntil(() => session.Active, 5000));
				// The delete-notification intent both stops the service and releases the lock.
				Application.Context.StartService(new Intent(Consts.ActionDeleteNotification));
				Assert.Null(Host.GetService<AudioControlsService>());
				Assert.DoesNotContain(wifi.Locks, l => l.IsHeld);

				// The session goes with the service; a restarted service makes a new one.
				Assert.Equal((false, null), (session.Active, MediaSession.Current));
				// An explicit Intent for AudioControlsService starts it again.
				Application.Context.StartService(new Intent(Application.Context, typeof(AudioControlsService)));
				Assert.NotSame(session, MediaSession.Current);
				await StandIn.App<IMMSConnectionManager>().Disconnect();
			}
		}

		[Fact]
		public async Task VolumeKeysAndAbsoluteVolumeReachTheServerAndItsVolumeComesBack()
		{
			using (var server = StandIn.MediaServer())
			{
				await StandIn.Connect();
				var provider = MediaSession.Current.VolumeProvider;
				// 40 is the Volume every InstanceData starts with in the server's state, so this
				// waits for the first status to reach the volume provider.
				Assert.True(SpinWait.SpinUntil(() => provider.CurrentVolume == 40, 5000));

				MediaSession.Current.PressVolumeKey(Adjust.Raise);
				Assert.True(server.Saw("rest 10.77.0.2 <- VolumeUp"));
				MediaSession.Current.PressVolumeKey(Adjust.Lower);
				Assert.True(server.Saw("rest 10.77.0.2 <- VolumeDown"));
				// An absolute volume is sent as SetVolume, and the new value comes back through
				// the server's events to CurrentVolume.
				provider.OnSetVolumeTo(30);
				Assert.True(server.Saw("rest 10.77.0.2 <- SetVolume 30"));
				Assert.True(SpinWait.SpinUntil(() => provider.CurrentVolume == 30, 5000));
				// Setting volume 0 sends Mute True.
				provider.OnSetVolumeTo(0);
				Assert.True(server.Saw("rest 10.77.0.2 <- Mute True"));
				await StandIn.App<IMMSConnectionManager>().Disconnect();
			}
		}

		[Fact]
		public async Task NotificationHiddenWithoutNowPlayingOrMradZoneOrConnection()
		{
			// The replacement empties the Titles list and moves the former titles into a property
			// that ServerData has no member for, so the server has nothing playing.
			using (StandIn.MediaServer(StandIn.MediaServerData("\"Titles\": [", "\"Titles\": [], \"Unused\": [")))
			{
				await StandIn.Connect();
				// Waiting for InstanceName shows that the status has arrived. The sleep then gives
				// a notification time to appear if one would.
				Assert.True(SpinWait.SpinUntil(() => StandIn.App<IRESTConnection>().GetProperty<string>("InstanceName") == "Main", 5000));
				Thread.Sleep(500);
				Assert.Null(Shown);
				await StandIn.App<IMMSConnectionManager>().Disconnect();
			}

			using (StandIn.MediaServer())
			{
				await StandIn.Connect();
				var rest = StandIn.App<IRESTConnection>();
				Assert.True(SpinWait.SpinUntil(() => Shown != null, 5000));
				// The Music instance belongs to an MRAD server and has no zone yet, so the
				// notification goes away.
				await rest.ChangeInstance("Music");
				Assert.True(SpinWait.SpinUntil(() => rest.GetProperty<string>("MRADServer") == "Amp1" && Shown == null, 5000), "MRAD server without a zone");
				await rest.ChangeZone("Kitchen");
				// After the zone is set, SkipNext gives a new now-playing title for the
				// notification to show.
				await rest.Send(MMSCommand.SkipNext);
				Assert.True(SpinWait.SpinUntil(() => Shown?.Title == "Low Water", 5000), "MRAD server with a zone");

				var manager = StandIn.App<IMMSConnectionManager>();
				Thread.Sleep(500); // lets the cover downloads in flight finish, as they show the notification again
				await manager.Disconnect();
				// A status request made after Disconnect must not bring the notification back.
				await StandIn.App<IMMSConnection>().Send(MMSCommand.GetStatus);
				Assert.Null(Shown);
				await manager.Disconnect();
			}
		}
	}
}
