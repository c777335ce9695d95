namespace CymeVel.Common.Models
{
	/// <summary>
	/// An artist.
	/// </summary>
	public class Artist : MusicItem
	{
	}
}
