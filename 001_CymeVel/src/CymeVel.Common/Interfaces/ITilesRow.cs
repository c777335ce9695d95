using System.Collections;

namespace CymeVel.Common.Interfaces
{
	/// <summary>
	/// One list row that shows several items as tiles.
	/// </summary>
	public interface ITilesRow
	{
		IList Items { get; }
	}
}
