namespace CymeVel.Common.Services.MMS
{
	/// <summary>
	/// Media-server UI requests.
	/// </summary>
	public interface IUIService
	{
	}
}
