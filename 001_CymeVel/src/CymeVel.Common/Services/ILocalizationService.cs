namespace CymeVel.Common.Services
{
	/// <summary>
	/// The device language.
	/// </summary>
	public interface ILocalizationService
	{
	}
}
