namespace CymeVel.Common.Services.MMS
{
	/// <summary>
	/// Media-server schedule requests.
	/// </summary>
	public interface IScheduleService
	{
	}
}
