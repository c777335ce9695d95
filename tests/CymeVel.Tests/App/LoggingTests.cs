/*
 * These tests cover the logging set up by ILogsService and LogsService. The console and today's
 * main file take Debug but not Verbose. The ServerLogs folder takes Verbose but not Debug. The
 * HockeyApp folder also receives Debug. The tests also cover uploading the zipped log folder to
 * StandIn.Cloud and reading the newest crash log. Every message carries a fresh Guid mark, so text
 * from earlier runs in the same file cannot satisfy a check.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading.Tasks;
using CymeVel.Common.Services;
using CymeVel.Services;
using CymeVel.Tests.Network;
using Serilog;
using Xunit;

namespace CymeVel.Tests.App
{
	public class LoggingTests
	{
		private readonly ILogsService _logs = StandIn.App<ILogsService>();

		/// <summary>Today's file of a log folder, read while the logger may hold it open.</summary>
		internal static string Read(string folder = "")
		{
			// Files are named after today's date as yyyyMMdd.log. ReadWrite and Delete sharing let
			// the file open while the logger still holds it.
			var file = Path.Combine(LoggerSettings.LogsDirectory, folder, DateTime.Now.ToString("yyyyMMdd") + ".log");
			using (var stream = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete))
			using (var reader = new StreamReader(stream))
				return reader.ReadToEnd();
		}

		[Fact]
		public void EachSinkTakesItsLevelsUntilTheLoggerStops()
		{
			var mark = Guid.NewGuid().ToString();
			var console = new StringWriter();
			var standardOutput = Console.Out;
			// Console output is captured for the console sink and restored in finally even if
			// logging throws.
			Console.SetOut(console);
			try
			{
				Log.Logger.Verbose("verbose " + mark);
				Log.Logger.Debug("debug " + mark);
				_logs.LogAppStart(Log.Logger);
			}
			finally
			{
				Console.SetOut(standardOutput);
			}

			Assert.Contains("[Debug] [", console.ToString());
			Assert.Contains("debug " + mark, console.ToString());
			Assert.DoesNotContain("verbose " + mark, console.ToString());
			Assert.Contains("debug " + mark, Read());
			Assert.DoesNotContain("verbose " + mark, Read());
			Assert.Contains("verbose " + mark, Read("ServerLogs"));
			Assert.DoesNotContain("debug " + mark, Read("ServerLogs"));
			Assert.Contains("debug " + mark, Read("HockeyApp"));
			// This line is written by LogAppStart and names the host device.
			Assert.Contains("Host Stand-in Phone Android 9", Read());

			LogsService.StopLogger();
			// A message logged while the logger is stopped is lost; it does not appear once the
			// logger starts again.
			Log.Logger.Debug("stopped " + mark);
			LogsService.StartLogger();
			Assert.DoesNotContain("stopped " + mark, Read());
		}

		[Fact]
		public async Task SendLogsUploadsTheZippedLogFolderOrGivesTheError()
		{
			var mark = Guid.NewGuid().ToString();
			Log.Logger.Verbose("server " + mark);
			var store = Directory.CreateTempSubdirectory().FullName;
			using (var cloud = StandIn.Cloud(store))
			{
				// An empty string means the upload succeeded.
				Assert.Equal(string.Empty, await _logs.SendLogs());

				var zip = Assert.Single(Directory.GetFiles(store));
				Assert.StartsWith("Android_Phone_", Path.GetFileName(zip));
				// The upload's header must carry the file name after an equals sign.
				Assert.True(cloud.Saw("=" + Path.GetFileName(zip)), "the header names the file");
				using (var archive = ZipFile.OpenRead(zip))
				{
					Assert.Contains(archive.Entries, e => e.FullName == DateTime.Now.ToString("yyyyMMdd") + ".log");
					using (var serverLog = new StreamReader(archive.GetEntry("ServerLogs/" + DateTime.Now.ToString("yyyyMMdd") + ".log").Open()))
						Assert.Contains("server " + mark, serverLog.ReadToEnd());
				}
			}

			// With the cloud disposed, the upload fails and SendLogs returns the error text
			// instead of throwing.
			Assert.NotEqual(string.Empty, await _logs.SendLogs());
		}

		[Fact]
		public void CrashLogIsTheNewestFileOrTheErrorText()
		{
			var mark = Guid.NewGuid().ToString();
			var older = Path.Combine(LoggerSettings.HockeyAppLogsDirectory, "older.log");
			File.WriteAllText(older, "older");
			// Dating this file a day back makes the file the error goes to the newest one.
			File.SetLastWriteTime(older, DateTime.Now.AddDays(-1));
			Log.Logger.Error("crash " + mark);

			Assert.Contains("crash " + mark, _logs.GetHockeyAppLogs());
			// Reading the crash log must not stop the logger from writing to the main file.
			Log.Logger.Debug("after reading " + mark);
			Assert.Contains("after reading " + mark, Read());

			foreach (var file in Directory.GetFiles(LoggerSettings.HockeyAppLogsDirectory))
				File.Delete(file);
			// With the folder empty, the result is error text that names the folder.
			Assert.StartsWith("Could not read " + LoggerSettings.HockeyAppLogsDirectory, _logs.GetHockeyAppLogs());
			Log.Logger.Debug("after the error " + mark);
			Assert.Contains("after the error " + mark, Read());
		}
	}
}
