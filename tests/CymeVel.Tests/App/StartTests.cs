/*
 * Launches the app the way the launcher would and checks what is running afterwards. It starts the
 * main launcher activity, runs the queued work, and checks the Forms app, the audio controls
 * service, the media session's volume provider and the log file. It then closes every activity and
 * waits for the exit hook to run exactly once.
 */
using System;
using System.IO;
using System.Linq;
using Android;
using Android.App;
using Android.Content;
using Android.Media.Session;
using CymeVel.Droid;
using CymeVel.Droid.SystemAudioControls;
using CymeVel.Utils;
using Serilog;
using Xunit;

namespace CymeVel.Tests.App
{
	public class StartTests
	{
		[Fact]
		public void LauncherStartsSplashThenMainActivityAndClosingStopsEverything()
		{
			if (Host.Activities.Any())
			{
				// Another test's app is closed first, and its process kill let pass.
				Host.CloseAll();
				System.Threading.Thread.Sleep(1500);
			}
			var exits = 0;
			// Counting calls, not exiting, lets the test see the process kill that closing
			// triggers; the last check expects exactly one.
			Host.ExitAction = () => exits++;
			var launcher = Host.FindMainLauncher(typeof(MainActivity).Assembly);
			Assert.Equal(typeof(SplashActivity), launcher);

			Application.Context.StartActivity(new Intent(Application.Context, launcher));
			// The queued work runs twice; by then only MainActivity may remain, as the Single()
			// check below requires.
			Host.RunPending();
			Host.RunPending();

			Assert.IsType<MainActivity>(Host.Activities.Single());
			Assert.IsType<CymeVel.Common.App>(Xamarin.Forms.Application.Current);
			var service = Host.GetService<AudioControlsService>();
			Assert.NotNull(service);
			Assert.NotNull(MediaSession.Current.VolumeProvider);
			// Single() also requires the Logs folder to hold exactly one .log file; its path is
			// kept so it can be read after closing.
			var logFile = Directory.GetFiles(Path.Combine(FileHelper.AppStoragePath, "Logs"), "*.log").Single();

			Host.CloseAll();
			Assert.Empty(Host.Activities);
			Assert.Null(Host.GetService<AudioControlsService>());
			Assert.Contains("--- CymeVel 1 ---", File.ReadAllText(logFile));
			Assert.True(System.Threading.SpinWait.SpinUntil(() => exits == 1, 10000), "the process is killed after destroy");
		}
	}
}
