namespace CymeVel.Common.Services
{
	/// <summary>
	/// The side menu.
	/// </summary>
	public class HamburgerMenuService : IHamburgerMenuService
	{
	}
}
