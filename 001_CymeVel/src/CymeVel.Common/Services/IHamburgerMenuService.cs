namespace CymeVel.Common.Services
{
	/// <summary>
	/// The side menu.
	/// </summary>
	public interface IHamburgerMenuService
	{
	}
}
