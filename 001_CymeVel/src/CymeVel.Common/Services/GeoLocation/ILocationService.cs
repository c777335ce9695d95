namespace CymeVel.Common.Services.GeoLocation
{
	/// <summary>
	/// The location of the device.
	/// </summary>
	public interface ILocationService
	{
	}
}
