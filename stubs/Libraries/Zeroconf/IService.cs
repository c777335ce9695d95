// Replacement of the Zeroconf library (not served here): the members CymeVel calls.
using System.Collections.Generic;

namespace Zeroconf
{
	/// <summary>A service that a host advertises.</summary>
	public interface IService
	{
		int Port { get; }

		/// <summary>The TXT records, each as its key=value pairs.</summary>
		IReadOnlyList<IReadOnlyDictionary<string, string>> Properties { get; }
	}
}
