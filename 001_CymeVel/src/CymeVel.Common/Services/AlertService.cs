namespace CymeVel.Common.Services
{
	/// <summary>
	/// Alerts.
	/// </summary>
	public class AlertService : IAlertService
	{
	}
}
