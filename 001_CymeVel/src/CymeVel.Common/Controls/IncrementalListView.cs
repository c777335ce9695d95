using System;
using System.Collections;
using System.Linq;
using CymeVel.Common.Interfaces;
using Xamarin.Forms;

namespace CymeVel.Common.Controls
{
	/// <summary>
	/// A list that asks for the items of the visible range as it scrolls.
	/// </summary>
	public class IncrementalListView : ListView, IIncrementalListView
	{
		public static readonly BindableProperty AllowsSelectionProperty =
			BindableProperty.Create(nameof(AllowsSelection), typeof(bool), typeof(IncrementalListView), true);

		/// <summary>
		/// Raised with the first and last item index that should be loaded; -1 for both before the
		/// first scroll.
		/// </summary>
		public event EventHandler<(int First, int Last)> RangeRequested;

		public bool AllowsSelection
		{
			get => (bool)GetValue(AllowsSelectionProperty);
			set => SetValue(AllowsSelectionProperty, value);
		}

		IList IIncrementalListView.ItemsSource => ItemsSource as IList;

		public void EnsureRange(int first, int last)
		{
			RangeRequested?.Invoke(this, (first, last));
		}

		/// <summary>
		/// The index of the item in the items, flattened across groups when grouped; -1 if absent.
		/// </summary>
		public int IndexOfItem(object item)
		{
			var items = IsGroupingEnabled
				? ItemsSource?.Cast<IEnumerable>().SelectMany(g => g.Cast<object>())
				: ItemsSource?.Cast<object>();
			return items?.ToList().IndexOf(item) ?? -1;
		}
	}
}
