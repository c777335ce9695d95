namespace CymeVel.Common.Models
{
	/// <summary>
	/// A song.
	/// </summary>
	public class Song : MusicItem
	{
	}
}
