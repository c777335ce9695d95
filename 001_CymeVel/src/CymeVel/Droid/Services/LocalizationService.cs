using CymeVel.Common.Services;

namespace CymeVel.Droid.Services
{
	/// <summary>
	/// The device language.
	/// </summary>
	public class LocalizationService : ILocalizationService
	{
	}
}
