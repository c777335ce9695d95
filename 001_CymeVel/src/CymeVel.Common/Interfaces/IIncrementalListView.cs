using System.Collections;

namespace CymeVel.Common.Interfaces
{
	/// <summary>
	/// A list that loads its items as they come into view.
	/// </summary>
	public interface IIncrementalListView
	{
		IList ItemsSource { get; }
		int IndexOfItem(object item);
	}
}
