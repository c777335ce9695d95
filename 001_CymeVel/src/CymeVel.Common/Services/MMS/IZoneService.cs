namespace CymeVel.Common.Services.MMS
{
	/// <summary>
	/// Media-server zone requests.
	/// </summary>
	public interface IZoneService
	{
	}
}
