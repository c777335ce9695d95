/*
 * These tests use the Host clock to move time on while the app is in the background. Ten minutes
 * away must end the TCP session with Exit and store the connected user. Returning after nine
 * minutes must keep the connection open past the ten-minute mark.
 */
using System;
using System.Threading.Tasks;
using Android;
using CymeVel.MMS.Interfaces;
using CymeVel.Tests.Network;
using Plugin.Settings;
using Xunit;

namespace CymeVel.Tests.App
{
	/// <summary>The disconnect that MainActivity's OnPause starts and OnResume cancels, on the host clock.</summary>
	public class DisconnectTests
	{
		[Fact]
		public async Task TenMinutesInTheBackgroundSaveTheUserAndCloseTheConnection()
		{
			using (var server = StandIn.MediaServer())
			{
				await StandIn.Connect();
				Assert.True(System.Threading.SpinWait.SpinUntil(() => StandIn.App<IMMSConnection>().IsStatusReceived, 5000));
				// Clearing ReconnectUser first shows that the value checked below was written by
				// the background disconnect.
				CrossSettings.Current.AddOrUpdateValue("ReconnectUser", string.Empty);

				Host.SendToBackground();
				Host.Advance(TimeSpan.FromMinutes(10));

				Assert.True(server.Saw("tcp <- Exit"));
				Assert.Equal("Anna", CrossSettings.Current.GetValueOrDefault("ReconnectUser", string.Empty));
				// The app is returned to the foreground so later tests start with it there.
				Host.BringToForeground();
			}
		}

		[Fact]
		public async Task ReturningBeforeThenKeepsTheConnection()
		{
			using (var server = StandIn.MediaServer())
			{
				var manager = StandIn.App<IMMSConnectionManager>();
				await StandIn.Connect();

				Host.SendToBackground();
				Host.Advance(TimeSpan.FromMinutes(9));
				Host.BringToForeground();
				Host.Advance(TimeSpan.FromMinutes(2));

				// The check waits a second for an Exit line that must never come.
				Assert.False(server.Saw("tcp <- Exit", 1000));
				Assert.True(manager.IsConnected);
				await manager.Disconnect();
			}
		}
	}
}
