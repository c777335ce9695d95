namespace CymeVel.Common.Models
{
	/// <summary>
	/// An item of the music library, as search suggestions show it.
	/// </summary>
	public class MusicItem : FirstLetterGroupableModel
	{
		public string Name { get; set; }
		public string SecondaryName { get; set; }
		public string Details { get; set; }
	}
}
