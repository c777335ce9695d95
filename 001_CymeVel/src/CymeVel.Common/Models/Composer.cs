namespace CymeVel.Common.Models
{
	/// <summary>
	/// A composer.
	/// </summary>
	public class Composer : MusicItem
	{
	}
}
