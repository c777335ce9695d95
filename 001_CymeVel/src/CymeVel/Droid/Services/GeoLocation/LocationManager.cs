using CymeVel.Common.Services.GeoLocation;

namespace CymeVel.Droid.Services.GeoLocation
{
	/// <summary>
	/// The platform's location provider.
	/// </summary>
	public class LocationManager : ILocationManager
	{
	}
}
