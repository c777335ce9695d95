namespace CymeVel.Common.Services
{
	/// <summary>
	/// Servers connected to before.
	/// </summary>
	public class ServerHistoryService : IServerHistoryService
	{
	}
}
