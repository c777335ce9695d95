namespace CymeVel.Common.Services.GeoLocation
{
	/// <summary>
	/// The platform's location provider.
	/// </summary>
	public interface ILocationManager
	{
	}
}
