namespace CymeVel.Common.Models
{
	/// <summary>
	/// A genre.
	/// </summary>
	public class Genre : MusicItem
	{
	}
}
