using CymeVel.Common.Services;

namespace CymeVel.Droid.Services
{
	/// <summary>
	/// The screen configuration.
	/// </summary>
	public class ScreenConfigurationService : IScreenConfigurationService
	{
	}
}
