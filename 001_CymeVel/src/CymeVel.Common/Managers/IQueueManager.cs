namespace CymeVel.Common.Managers
{
	/// <summary>
	/// The play queue.
	/// </summary>
	public interface IQueueManager
	{
	}
}
