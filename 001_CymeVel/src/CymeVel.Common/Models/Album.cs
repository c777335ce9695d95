namespace CymeVel.Common.Models
{
	/// <summary>
	/// An album.
	/// </summary>
	public class Album : MusicItem
	{
	}
}
