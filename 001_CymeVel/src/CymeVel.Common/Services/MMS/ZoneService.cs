namespace CymeVel.Common.Services.MMS
{
	/// <summary>
	/// Media-server zone requests.
	/// </summary>
	public class ZoneService : IZoneService
	{
	}
}
