using CymeVel.Common.Services;

namespace CymeVel.Droid.Services
{
	/// <summary>
	/// The device settings.
	/// </summary>
	public class DeviceSettingsService : IDeviceSettingsService
	{
	}
}
