namespace CymeVel.Common.Controls
{
	/// <summary>
	/// The shapes a ShapeView draws.
	/// </summary>
	public enum ShapeType
	{
		Box,
		Circle
	}
}
