using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using Android;
using Android.App;
using Android.Content;
using CommonServiceLocator;
using CymeVel.Droid;
using CymeVel.MMS.Interfaces;
using CymeVel.MMS.Models;

namespace CymeVel.Tests.Network
{
	/// <summary>
	/// A stand-in server of stubs/ run inside stubs/lan's network, with the lines it printed; and
	/// the app, started once through the host, whose container the network tests resolve from.
	/// </summary>
	internal sealed class StandIn : IDisposable
	{
		private static readonly string Root = FindRoot();
		private readonly Process _process;

		private StandIn(string file, string arguments, string address, int port)
		{
			var info = new ProcessStartInfo(file, arguments) { RedirectStandardOutput = true, RedirectStandardError = true };
			_process = Process.Start(info);
			_process.OutputDataReceived += (s, e) => { if (e.Data != null) Lines.Enqueue(e.Data); };
			_process.ErrorDataReceived += (s, e) => { if (e.Data != null) Lines.Enqueue(e.Data); };
			_process.BeginOutputReadLine();
			_process.BeginErrorReadLine();
			if (!SpinWait.SpinUntil(() => Accepts(address, port), 20000))
				throw new InvalidOperationException($"{file} {arguments} did not start: " + string.Join("\n", Lines));
		}

		public ConcurrentQueue<string> Lines { get; } = new ConcurrentQueue<string>();

		public static StandIn MediaServer(string dataFile = null) =>
			new StandIn("dotnet", Built("MmsServer", "CymeVel.Stubs.MmsServer") + (dataFile == null ? "" : $" --data {dataFile}"), "10.77.0.2", 80);

		public static StandIn Cloud(string store) =>
			new StandIn("dotnet", Built("Cloud", "CymeVel.Stubs.Cloud") + $" --store {store}", "10.77.0.3", 443);

		public static StandIn Ftp(string folder) =>
			new StandIn(Path.Combine(Root, "stubs/ftpd"), $"{folder} cymevel secret", "10.77.0.3", 21);

		/// <summary>Writes a copy of the media server's data file with one text replaced.</summary>
		public static string MediaServerData(string text, string replacement)
		{
			var file = Path.GetTempFileName();
			File.WriteAllText(file, File.ReadAllText(Path.Combine(Root, "stubs/MmsServer/server.json")).Replace(text, replacement));
			return file;
		}

		/// <summary>The app's component as the app's container gives it; the app starts on first use.</summary>
		public static T App<T>()
		{
			if (!Host.Activities.OfType<MainActivity>().Any())
			{
				Host.ExitAction = () => { };
				Application.Context.StartActivity(new Intent(Application.Context, typeof(SplashActivity)));
				Host.RunPending();
				Host.RunPending();
			}
			return ServiceLocator.Current.GetInstance<T>();
		}

		/// <summary>Closes the running app, so that the next App call starts it with a new container.</summary>
		public static void CloseApp()
		{
			Host.ExitAction = () => { };
			Host.CloseAll();
		}

		/// <summary>Connects the app's connection manager to the media server, with the URL's query.</summary>
		public static Task<bool> Connect(string query = "")
		{
			var device = new MMSDevice(DiscoveryType.SameIp, DiscoveryTests.ServerGuid, DiscoveryTests.Client.Guid, "Stand-in Media Server", "10.77.0.2", 5004);
			device.URL = "tcp://10.77.0.2:5004/" + query;
			return App<IMMSConnectionManager>().Connect(DiscoveryTests.Client, device);
		}

		public static void Run(string command)
		{
			using (var process = Process.Start("sh", new[] { "-c", command }))
				process.WaitForExit();
		}

		/// <summary>Waits until a printed line holds text; the lines before it are taken off.</summary>
		public bool Saw(string text, int timeout = 10000) =>
			SpinWait.SpinUntil(() => Take(text), timeout);

		public void Pause() => Run($"kill -STOP {_process.Id}");

		public void Resume() => Run($"kill -CONT {_process.Id}");

		public void Dispose()
		{
			_process.Kill();
			_process.WaitForExit();
		}

		private bool Take(string text)
		{
			while (Lines.TryDequeue(out var line))
			{
				if (line.Contains(text))
					return true;
			}
			return false;
		}

		private static bool Accepts(string address, int port)
		{
			try
			{
				using (var client = new TcpClient(address, port))
					return true;
			}
			catch (SocketException)
			{
				Thread.Sleep(100);
				return false;
			}
		}

		private static string Built(string folder, string assembly)
		{
			var configuration = Path.GetFileName(Path.GetDirectoryName(AppContext.BaseDirectory.TrimEnd('/')));
			return Path.Combine(Root, "stubs", folder, "bin", configuration, "net10.0", assembly + ".dll");
		}

		private static string FindRoot()
		{
			var directory = new DirectoryInfo(AppContext.BaseDirectory);
			while (!File.Exists(Path.Combine(directory.FullName, "CymeVel.sln")))
				directory = directory.Parent;
			return directory.FullName;
		}
	}
}
