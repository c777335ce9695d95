// Replacement of the Xam.Plugin.Connectivity library (not served here): the members CymeVel calls.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Plugin.Connectivity.Abstractions
{
	/// <summary>Network state of the device.</summary>
	public interface IConnectivity : IDisposable
	{
		/// <summary>Whether any network connection is up.</summary>
		bool IsConnected { get; }

		/// <summary>The kinds of the connections that are up.</summary>
		IEnumerable<ConnectionType> ConnectionTypes { get; }

		/// <summary>Whether a TCP connection to host (a name, an address or a URL) and port opens within msTimeout.</summary>
		Task<bool> IsRemoteReachable(string host, int port = 80, int msTimeout = 5000);
	}
}
