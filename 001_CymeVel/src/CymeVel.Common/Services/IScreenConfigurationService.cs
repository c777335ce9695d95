namespace CymeVel.Common.Services
{
	/// <summary>
	/// The screen configuration.
	/// </summary>
	public interface IScreenConfigurationService
	{
	}
}
