namespace CymeVel.Common.Services.MMS
{
	/// <summary>
	/// Media-server playback requests.
	/// </summary>
	public interface IPlaybackService
	{
	}
}
