namespace CymeVel.Common.Services.MMS
{
	/// <summary>
	/// Media-server volume requests.
	/// </summary>
	public class VolumeService : IVolumeService
	{
	}
}
