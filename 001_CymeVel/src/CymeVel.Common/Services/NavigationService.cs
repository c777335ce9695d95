namespace CymeVel.Common.Services
{
	/// <summary>
	/// Page navigation.
	/// </summary>
	public class NavigationService : INavigationService
	{
	}
}
