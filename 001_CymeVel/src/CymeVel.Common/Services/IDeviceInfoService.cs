using System.Globalization;

namespace CymeVel.Common.Services
{
	/// <summary>
	/// What the device and the app are, for the logs.
	/// </summary>
	public interface IDeviceInfoService
	{
		string Id { get; }
		string Name { get; }
		CultureInfo Culture { get; }
		string AppVersion { get; }
		string AppBuildVersion { get; }
		string DeviceType { get; }
		string OSVersion { get; }
		float ScreenScale { get; }
	}
}
