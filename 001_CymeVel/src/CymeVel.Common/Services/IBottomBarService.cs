namespace CymeVel.Common.Services
{
	/// <summary>
	/// The bottom bar.
	/// </summary>
	public interface IBottomBarService
	{
	}
}
