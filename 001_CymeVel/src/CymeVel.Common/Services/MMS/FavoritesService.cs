namespace CymeVel.Common.Services.MMS
{
	/// <summary>
	/// Media-server favorites requests.
	/// </summary>
	public class FavoritesService : IFavoritesService
	{
	}
}
