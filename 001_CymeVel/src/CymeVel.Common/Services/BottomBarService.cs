namespace CymeVel.Common.Services
{
	/// <summary>
	/// The bottom bar.
	/// </summary>
	public class BottomBarService : IBottomBarService
	{
	}
}
