// Replacement of the Xam.Plugin.Connectivity library (not served here): the members CymeVel calls.
namespace Plugin.Connectivity.Abstractions
{
	/// <summary>Kind of an active network connection.</summary>
	public enum ConnectionType
	{
		Cellular,
		WiFi,
		Desktop,
		Wimax,
		Other
	}
}
