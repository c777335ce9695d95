/*
 * Adds incremental loading and optional selection suppression to the Android list for an
 * IncrementalListView. After the first scroll-state change it subscribes once to Scroll. Each
 * scroll that changes the first or last visible position then asks the element to EnsureRange for
 * the matching item indices. When AllowsSelection is false, each clicked row is unchecked so no
 * selection stays.
 */
using System.ComponentModel;
using Android.Widget;
using CymeVel.Common.Controls;
using CymeVel.Common.Utils;
using CymeVel.Droid.CustomRenderers;
using CymeVel.Droid.Utils;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using ListView = Android.Widget.ListView;
using PropertyChangedEventArgs = System.ComponentModel.PropertyChangedEventArgs;

[assembly: ExportRenderer (typeof (IncrementalListView), typeof (IncrementalListViewRenderer))]
namespace CymeVel.Droid.CustomRenderers
{
	public class IncrementalListViewRenderer : ListViewRenderer
	{
		/// <summary>
		/// Set after the Scroll handler is added, so repeated scroll-state changes do not add it
		/// again.
		/// </summary>
		private bool _eventAssigned;
		private IncrementalListView _incrementalListView;
		private int _recentFirstVisible;
		private int _recentLastVisible;

		protected override void OnElementChanged (ElementChangedEventArgs<Xamarin.Forms.ListView> e)
		{
			base.OnElementChanged (e);

			if (Control == null)
				return;

			if (e.NewElement != null)
			{
				// The cast gives null for a plain ListView, and ListViewScrolled then does
				// nothing.
				_incrementalListView = e.NewElement as IncrementalListView;

				if (_incrementalListView != null)
				{
					if (!_incrementalListView.AllowsSelection)
					{
						Control.ItemClick += CancelSelection;
					}
				}
			}

			Control.ScrollStateChanged += ListViewScrollStateChanged;
		}

		protected override void OnElementPropertyChanged (object sender, PropertyChangedEventArgs e)
		{
			base.OnElementPropertyChanged (sender, e);

			if (e.Is (IncrementalListView.AllowsSelectionProperty))
			{
				// Toggling AllowsSelection removes or adds the handler that unchecks clicked rows.
				if (_incrementalListView.AllowsSelection)
				{
					Control.ItemClick -= CancelSelection;
				}
				else
				{
					Control.ItemClick += CancelSelection;
				}
			}
		}

		private void CancelSelection (object sender, AdapterView.ItemClickEventArgs e)
		{
			Control.SetItemChecked (e.Position, false);
		}

		private void ListViewScrolled (object sender, AbsListView.ScrollEventArgs e)
		{
			if (_incrementalListView == null)
			{
				return;
			}

			var currentFirstVisible = e.FirstVisibleItem;
			// First visible plus the visible count is one past the last visible row; for example,
			// first 10 with 5 visible gives 15.
			var currentLastVisible = e.FirstVisibleItem + e.VisibleItemCount;

			if (currentFirstVisible == _recentFirstVisible && currentLastVisible == _recentLastVisible)
			{
				return;
			}

			_recentFirstVisible = currentFirstVisible;
			_recentLastVisible = currentLastVisible;

			_incrementalListView.EnsureRange (IncrementalLoadingHelper.GetItemIndexByPosition (_incrementalListView, currentFirstVisible, true), IncrementalLoadingHelper.GetItemIndexByPosition (_incrementalListView, currentLastVisible, false));
		}

		private void ListViewScrollStateChanged (object sender, AbsListView.ScrollStateChangedEventArgs e)
		{
			if (_eventAssigned)
			{
				return;
			}

			Control.Scroll += ListViewScrolled;
			_eventAssigned = true;
		}
	}
}
