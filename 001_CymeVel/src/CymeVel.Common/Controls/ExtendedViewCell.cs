using Xamarin.Forms;

namespace CymeVel.Common.Controls
{
	/// <summary>
	/// A cell of an ExtendedListView; its row view takes RecyclerId as its id.
	/// </summary>
	public class ExtendedViewCell : ViewCell
	{
		public int RecyclerId { get; set; }
	}
}
