namespace CymeVel.Common.Services
{
	/// <summary>
	/// The width of the left panel.
	/// </summary>
	public interface ILeftPanelRatioService
	{
	}
}
