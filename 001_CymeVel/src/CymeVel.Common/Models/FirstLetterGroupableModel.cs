namespace CymeVel.Common.Models
{
	/// <summary>
	/// An item of a list grouped by first letter.
	/// </summary>
	public class FirstLetterGroupableModel
	{
	}
}
