namespace CymeVel.Common.Models
{
	/// <summary>
	/// A playlist.
	/// </summary>
	public class Playlist : MusicItem
	{
	}
}
