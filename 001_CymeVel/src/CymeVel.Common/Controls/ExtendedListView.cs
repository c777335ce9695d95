using System;
using Xamarin.Forms;

namespace CymeVel.Common.Controls
{
	/// <summary>
	/// A list with taps and long taps on items, and in edit mode reordering by drag and deleting by
	/// swipe.
	/// </summary>
	public class ExtendedListView : IncrementalListView
	{
		public static readonly BindableProperty EditModeProperty =
			BindableProperty.Create(nameof(EditMode), typeof(bool), typeof(ExtendedListView), false);

		public static readonly BindableProperty RearrangeAvailableProperty =
			BindableProperty.Create(nameof(RearrangeAvailable), typeof(bool), typeof(ExtendedListView), false);

		public static readonly BindableProperty SwipeAvailableProperty =
			BindableProperty.Create(nameof(SwipeAvailable), typeof(bool), typeof(ExtendedListView), false);

		public static readonly BindableProperty IncrementalLoadingProperty =
			BindableProperty.Create(nameof(IncrementalLoading), typeof(bool), typeof(ExtendedListView), false);

		public event EventHandler<object> ItemTapped;

		public event EventHandler<object> ItemLongTapped;

		public event EventHandler<object> ItemDelete;

		/// <summary>
		/// Raised with the dragged row's position and the position of the row it was dropped on,
		/// as the native list counts its rows (the header row first), not the items' indices.
		/// </summary>
		public event EventHandler<(int From, int To)> ItemMoved;

		public bool EditMode
		{
			get => (bool)GetValue(EditModeProperty);
			set => SetValue(EditModeProperty, value);
		}

		public bool RearrangeAvailable
		{
			get => (bool)GetValue(RearrangeAvailableProperty);
			set => SetValue(RearrangeAvailableProperty, value);
		}

		public bool SwipeAvailable
		{
			get => (bool)GetValue(SwipeAvailableProperty);
			set => SetValue(SwipeAvailableProperty, value);
		}

		public bool IncrementalLoading
		{
			get => (bool)GetValue(IncrementalLoadingProperty);
			set => SetValue(IncrementalLoadingProperty, value);
		}

		public void RaiseItemTapped(object item) => ItemTapped?.Invoke(this, item);

		public void RaiseItemLongTapped(object item) => ItemLongTapped?.Invoke(this, item);

		public void RaiseItemDelete(object item) => ItemDelete?.Invoke(this, item);

		public void RaiseItemMoved(int from, int to) => ItemMoved?.Invoke(this, (from, to));
	}
}
