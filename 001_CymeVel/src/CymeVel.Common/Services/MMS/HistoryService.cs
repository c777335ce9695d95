namespace CymeVel.Common.Services.MMS
{
	/// <summary>
	/// Media-server history requests.
	/// </summary>
	public class HistoryService : IHistoryService
	{
	}
}
