namespace CymeVel.Common.Services.MMS
{
	/// <summary>
	/// Media-server queue requests.
	/// </summary>
	public interface IQueueService
	{
	}
}
