namespace CymeVel.Common.Services.MMS
{
	/// <summary>
	/// Media-server action item requests.
	/// </summary>
	public class ActionItemService : IActionItemService
	{
	}
}
