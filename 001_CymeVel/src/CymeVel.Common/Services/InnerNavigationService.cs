namespace CymeVel.Common.Services
{
	/// <summary>
	/// Navigation inside the main page.
	/// </summary>
	public class InnerNavigationService : IInnerNavigationService
	{
	}
}
