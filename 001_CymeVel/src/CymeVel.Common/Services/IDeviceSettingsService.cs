namespace CymeVel.Common.Services
{
	/// <summary>
	/// The device settings.
	/// </summary>
	public interface IDeviceSettingsService
	{
	}
}
