namespace CymeVel.Droid.Services
{
	/// <summary>
	/// Context menus.
	/// </summary>
	public class DroidContextMenuService : IDroidContextMenuService
	{
	}
}
