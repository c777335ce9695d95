namespace CymeVel.Common.Services.MMS
{
	/// <summary>
	/// Media-server music requests.
	/// </summary>
	public interface IMusicService
	{
	}
}
