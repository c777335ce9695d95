namespace CymeVel.Common.Services
{
	/// <summary>
	/// The hardware back button.
	/// </summary>
	public interface IBackButtonService
	{
	}
}
