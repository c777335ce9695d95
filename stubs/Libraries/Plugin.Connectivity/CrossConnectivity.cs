// Replacement of the Xam.Plugin.Connectivity library (not served here): the members CymeVel calls.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Threading.Tasks;
using Plugin.Connectivity.Abstractions;

namespace Plugin.Connectivity
{
	/// <summary>Gives the connectivity of this machine.</summary>
	public static class CrossConnectivity
	{
		private static readonly Lazy<IConnectivity> _current = new Lazy<IConnectivity>(() => new ConnectivityImplementation());

		public static IConnectivity Current => _current.Value;

		/// <summary>Connectivity read from this machine's network interfaces.</summary>
		private class ConnectivityImplementation : IConnectivity
		{
			public bool IsConnected => ConnectionTypes.Any();

			/// <summary>
			/// This stub counts every network interface that .NET reports as up, whereas the plugin
			/// on Android reads the networks from Android's ConnectivityManager.
			/// </summary>
			public IEnumerable<ConnectionType> ConnectionTypes =>
				NetworkInterface.GetAllNetworkInterfaces()
					.Where(i => i.OperationalStatus == OperationalStatus.Up)
					.Select(i => ToConnectionType(i.NetworkInterfaceType))
					.Where(t => t.HasValue)
					.Select(t => t.Value)
					.Distinct()
					.ToList();

			public async Task<bool> IsRemoteReachable(string host, int port = 80, int msTimeout = 5000)
			{
				if (Uri.TryCreate(host, UriKind.Absolute, out var uri) && !string.IsNullOrEmpty(uri.Host))
					host = uri.Host;

				using (var client = new TcpClient())
				{
					try
					{
						var connect = client.ConnectAsync(host, port);
						return await Task.WhenAny(connect, Task.Delay(msTimeout)) == connect && client.Connected;
					}
					catch (Exception)
					{
						return false;
					}
				}
			}

			/// <summary>
			/// Does nothing in this stub, whereas on Android the plugin unregisters its
			/// connectivity broadcast receiver here.
			/// </summary>
			public void Dispose()
			{
			}

			private static ConnectionType? ToConnectionType(NetworkInterfaceType type)
			{
				switch (type)
				{
					case NetworkInterfaceType.Loopback:
					case NetworkInterfaceType.Tunnel:
						return null;
					case NetworkInterfaceType.Wireless80211:
						return ConnectionType.WiFi;
					case NetworkInterfaceType.Ethernet:
					case NetworkInterfaceType.GigabitEthernet:
					case NetworkInterfaceType.FastEthernetT:
					case NetworkInterfaceType.FastEthernetFx:
						return ConnectionType.Desktop;
					case NetworkInterfaceType.Wwanpp:
					case NetworkInterfaceType.Wwanpp2:
						return ConnectionType.Cellular;
					default:
						return ConnectionType.Other;
				}
			}
		}
	}
}
