using CymeVel.Common.Services;

namespace CymeVel.Droid.Services
{
	/// <summary>
	/// The hardware back button.
	/// </summary>
	public class BackButtonService : IBackButtonService
	{
	}
}
