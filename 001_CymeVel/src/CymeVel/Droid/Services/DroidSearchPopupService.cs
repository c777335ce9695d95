namespace CymeVel.Droid.Services
{
	/// <summary>
	/// The search pop-up.
	/// </summary>
	public class DroidSearchPopupService : IDroidSearchPopupService
	{
	}
}
