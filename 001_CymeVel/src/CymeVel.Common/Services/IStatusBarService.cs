namespace CymeVel.Common.Services
{
	/// <summary>
	/// The status bar.
	/// </summary>
	public interface IStatusBarService
	{
	}
}
