namespace CymeVel.Droid.Services
{
	/// <summary>
	/// Context menus.
	/// </summary>
	public interface IDroidContextMenuService
	{
	}
}
