namespace CymeVel.Common.Services
{
	/// <summary>
	/// Action sheets.
	/// </summary>
	public class ActivitySheetService : IActivitySheetService
	{
	}
}
