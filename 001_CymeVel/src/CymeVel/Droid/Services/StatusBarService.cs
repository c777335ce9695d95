using CymeVel.Common.Services;

namespace CymeVel.Droid.Services
{
	/// <summary>
	/// The status bar.
	/// </summary>
	public class StatusBarService : IStatusBarService
	{
	}
}
