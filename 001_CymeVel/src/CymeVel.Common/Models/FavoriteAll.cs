namespace CymeVel.Common.Models
{
	/// <summary>
	/// All favorites of a kind.
	/// </summary>
	public class FavoriteAll : MusicItem
	{
	}
}
