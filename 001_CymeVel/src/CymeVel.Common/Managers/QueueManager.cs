namespace CymeVel.Common.Managers
{
	/// <summary>
	/// The play queue.
	/// </summary>
	public class QueueManager : IQueueManager
	{
	}
}
