// Stand-in of the media server: one client of the TCP line protocol. Lines end in CR LF;
// "mrad."-prefixed commands go to the amplifier; each received line is printed as "tcp <- line".
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace CymeVel.Stubs.MmsServer
{
	public class LineSession
	{
		private const string MradPrefix = "mrad.";

		private readonly MediaServer _server;
		private readonly TcpClient _client;
		private readonly StreamWriter _writer;
		private InstanceData _instance;
		private bool _subscribed;
		private bool _mradSubscribed;

		public LineSession(MediaServer server, TcpClient client)
		{
			_server = server;
			_client = client;
			_writer = new StreamWriter(client.GetStream(), new UTF8Encoding(false)) { NewLine = "\r\n", AutoFlush = true };
			_instance = server.FirstInstanceAt(server.Data.Address);
		}

		/// <summary>Splits a command line into its name and its arguments, quoted or bare.</summary>
		public static (string Name, List<string> Args) Parse(string line)
		{
			var parts = new List<string>();
			foreach (Match match in Regex.Matches(line, "\"([^\"]*)\"|(\\S+)"))
			{
				parts.Add(match.Groups[1].Success ? match.Groups[1].Value : match.Groups[2].Value);
			}

			return parts.Count == 0 ? (string.Empty, parts) : (parts[0], parts.GetRange(1, parts.Count - 1));
		}

		public async Task Run()
		{
			_server.PropertyChanged += OnPropertyChanged;
			_server.AmplifierChanged += OnAmplifierChanged;
			try
			{
				using (var reader = new StreamReader(_client.GetStream(), Encoding.UTF8))
				{
					string line;
					while ((line = await reader.ReadLineAsync()) != null)
					{
						lock (_server)
						{
							Console.WriteLine("tcp <- " + line);
							if (!Handle(line))
							{
								break;
							}
						}
					}
				}
			}
			catch (IOException)
			{
			}
			finally
			{
				_server.PropertyChanged -= OnPropertyChanged;
				_server.AmplifierChanged -= OnAmplifierChanged;
				_client.Close();
			}
		}

		/// <summary>False when the client said Exit.</summary>
		private bool Handle(string line)
		{
			var mrad = line.StartsWith(MradPrefix, StringComparison.OrdinalIgnoreCase);
			var (name, args) = Parse(mrad ? line.Substring(MradPrefix.Length) : line);
			var list = _server.Browse(name, _instance, mrad);
			if (list != null)
			{
				Write(list);
				return true;
			}

			switch (name)
			{
				case "Exit":
					return false;
				case "SubscribeEvents":
					var on = args.Count == 0 || bool.Parse(args[0]);
					if (mrad)
						_mradSubscribed = on;
					else
						_subscribed = on;
					break;
				case "GetStatus":
					if (mrad)
						WriteAmplifierStatus();
					else
						WriteStatus();
					break;
				case "SetInstance":
					var instance = args.Count > 0 ? _server.FindInstance(args[0]) : null;
					if (instance != null)
					{
						_instance = instance;
						Write($"Instance \"{instance.Name}\"");
						if (_subscribed)
							WriteStatus();
					}
					break;
				case "SetZone" when mrad:
					_server.SetZone(args[0]);
					break;
				case "AckPickItem":
				case "ackPickItem":
					// A picked item is confirmed.
					Write($"AckPickItem {string.Join(" ", args)}");
					break;
				default:
					if (!mrad && !_server.Execute(_instance, name, args) && name == "PlayTitle")
					{
						Write($"ReportState {_instance.Name} UI=<MessageBox caption=\"{name}\" message=\"Title not found\" />");
					}
					break;
			}

			return true;
		}

		private void WriteStatus()
		{
			foreach (var property in _server.Properties(_instance))
			{
				Write($"StateChanged {_instance.Name} {property.Key}={property.Value}");
			}
			Write($"StateChanged {_instance.Name} GetStatus=True");
		}

		private void WriteAmplifierStatus()
		{
			var amplifier = _server.Data.Amplifier;
			if (amplifier == null)
				return;
			Write($"MRAD.StateChanged {amplifier.Name} ActiveZone={_server.ActiveZoneValue}");
			Write($"MRAD.StateChanged {amplifier.Name} GetStatus=True");
		}

		private void OnPropertyChanged(InstanceData instance, string property, string value)
		{
			if (_subscribed && instance == _instance)
				Write($"StateChanged {instance.Name} {property}={value}");
		}

		private void OnAmplifierChanged(string property, string value)
		{
			if (_mradSubscribed)
				Write($"MRAD.StateChanged {_server.Data.Amplifier.Name} {property}={value}");
		}

		private void Write(string line)
		{
			try
			{
				lock (_writer)
				{
					_writer.WriteLine(line);
				}
			}
			catch (Exception e) when (e is IOException || e is ObjectDisposedException)
			{
			}
		}
	}
}
