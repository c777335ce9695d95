namespace CymeVel.Common.Services
{
	/// <summary>
	/// Alerts.
	/// </summary>
	public interface IAlertService
	{
	}
}
