namespace CymeVel.Common.Controls
{
	/// <summary>
	/// The return key of a text box's keyboard.
	/// </summary>
	public enum ReturnType
	{
		Default,
		Done,
		Go,
		Next,
		Search,
		Send
	}
}
