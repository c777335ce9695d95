namespace CymeVel.Common.Services
{
	/// <summary>
	/// Action sheets.
	/// </summary>
	public interface IActivitySheetService
	{
	}
}
