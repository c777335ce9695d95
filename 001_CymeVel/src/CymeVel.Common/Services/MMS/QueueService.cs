namespace CymeVel.Common.Services.MMS
{
	/// <summary>
	/// Media-server queue requests.
	/// </summary>
	public class QueueService : IQueueService
	{
	}
}
