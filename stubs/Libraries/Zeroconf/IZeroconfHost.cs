// Replacement of the Zeroconf library (not served here): the members CymeVel calls.
using System.Collections.Generic;

namespace Zeroconf
{
	/// <summary>A host that answered an mDNS query.</summary>
	public interface IZeroconfHost
	{
		/// <summary>The service instance's name.</summary>
		string DisplayName { get; }

		/// <summary>The host's address, as its identity.</summary>
		string Id { get; }

		string IPAddress { get; }

		/// <summary>The services found on the host, keyed by the protocol that was asked for.</summary>
		IReadOnlyDictionary<string, IService> Services { get; }
	}
}
