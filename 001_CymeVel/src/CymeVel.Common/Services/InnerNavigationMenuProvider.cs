namespace CymeVel.Common.Services
{
	/// <summary>
	/// The menu of the inner navigation.
	/// </summary>
	public class InnerNavigationMenuProvider : IInnerNavigationMenuProvider
	{
	}
}
