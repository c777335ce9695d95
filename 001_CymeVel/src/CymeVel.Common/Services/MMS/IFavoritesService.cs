namespace CymeVel.Common.Services.MMS
{
	/// <summary>
	/// Media-server favorites requests.
	/// </summary>
	public interface IFavoritesService
	{
	}
}
