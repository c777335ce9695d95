/*
 * Extends the Android list renderer for ExtendedListView with several behaviors: long-press drag
 * reordering in edit mode, swipe-to-delete through the shared ListItemSwipeHandler, tap and
 * long-tap events, and incremental loading on scroll. CalculatePosition maps a native row position
 * to an item index by skipping the leading row and each group heading. CalculateSelectedItem then
 * picks that item from the plain or flattened grouped source. The _dragInProgress and
 * _swipeInProgress flags gate taps and drags. A timer resets swipes shortly after a swipe on this
 * list is handled.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Linq;
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using CymeVel.Common.Controls;
using CymeVel.Common.Models;
using CymeVel.Common.Utils;
using CymeVel.Droid.CustomRenderers;
using CymeVel.Droid.Utils;
using Xamarin.Forms.Platform.Android;
using ListView = Android.Widget.ListView;
using PropertyChangedEventArgs = System.ComponentModel.PropertyChangedEventArgs;
using TimeSpan = System.TimeSpan;

[assembly: Xamarin.Forms.ExportRenderer(typeof(ExtendedListView), typeof(ExtendedListViewRenderer))]
namespace CymeVel.Droid.CustomRenderers
{
	public class ExtendedListViewRenderer : ListViewRenderer, Android.Widget.AdapterView.IOnItemLongClickListener, IItemMovedHandler, View.IOnTouchListener
  {
    /// <summary>
    /// Means no item: it is passed to EnsureRange on attach and returned when a position maps to
    /// nothing.
    /// </summary>
    private const int DefaultIndex = -1;
    /// <summary>
    /// Delay in milliseconds between a handled swipe and the reset of all swipes.
    /// </summary>
    private const int ResetTime = 750;
    private ExtendedListView _extendedListView;
    private bool _dragInProgress;
    private bool _swipeInProgress;
    /// <summary>
    /// The last first and last visible positions seen, so scroll-state changes that leave the
    /// visible window unchanged skip EnsureRange.
    /// </summary>
    private int _recentFirstVisible;
    private int _recentLastVisible;
    private Timer _timer;

    public ExtendedListViewRenderer()
    {
      _timer = new Timer();
    }

    /// <summary>
    /// In edit mode with rearranging allowed, a long press starts a native drag. The drag carries
    /// an ItemViewLinkObject, so the drop listener can call back into ItemMoved. Otherwise the
    /// press raises a long-tap for the mapped item. Every path returns true, so the long press is
    /// consumed.
    /// </summary>
    public bool OnItemLongClick(Android.Widget.AdapterView parent, Android.Views.View view, int position, long id)
    {
	    if (_extendedListView.EditMode && _extendedListView.RearrangeAvailable)
	    {
		    // Only a drag and a swipe that are both in progress block a new drag here.
		    if (_dragInProgress && _swipeInProgress)
		    {
			    return true;
		    }

		    var data = new ItemViewLinkObject(view, this);
		    // The clip data is empty; the dragged row travels as the drag's local state instead.
		    var dragData = ClipData.NewPlainText(string.Empty, string.Empty);
		    view.SetBackgroundColor(Element.BackgroundColor.ToAndroid());
		    var shadowBuilder = new View.DragShadowBuilder(view);
		    _dragInProgress = true;
		    view.StartDrag(dragData, shadowBuilder, data, 0);
		    return true;
	    }

	    if (_swipeInProgress)
	    {
		    return true;
	    }
	    
	    var realIndex = CalculatePosition(position, (IList)Element.ItemsSource);
	    var selectedItem = CalculateSelectedItem((IList)Element.ItemsSource, realIndex);
	    if (selectedItem != null)
	    {
		    _extendedListView.RaiseItemLongTapped(selectedItem);
	    }

	    return true;
    }

    public void CancelDragNDrop()
    {
      _dragInProgress = false;
    }

    /// <summary>
    /// The positions come straight from the native list views, not from CalculatePosition. A drop
    /// back on the same row only clears the drag flag.
    /// </summary>
    public void ItemMoved(int from, int to)
    {
      _dragInProgress = false;
      if (from != to)
        _extendedListView.RaiseItemMoved(from, to);
    }

    protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.ListView> e)
    {
      base.OnElementChanged(e);

      if (Control == null)
        return;

      if (e.NewElement != null)
      {
        _extendedListView = e.NewElement as ExtendedListView;
        Control.OnItemLongClickListener = this;
        Control.ItemClick += ItemClicked;
        // Touches pass through OnTouch first, so the swipe handler can claim them.
        Control.SetOnTouchListener(this);
        // Subscribes to the shared swipe handler only when swiping is allowed for this list;
        // Dispose removes the subscription.
        if (_extendedListView.SwipeAvailable)
	        ListItemSwipeHandler.Instance.ItemSwiped += InstanceItemSwiped;

        _extendedListView.EnsureRange(DefaultIndex, DefaultIndex);
      }

      Control.ScrollStateChanged += ListViewScrollStateChanged;
    }

    protected override void Dispose(bool disposing)
    {
      // The swipe handler is shared by every list, so a closed list's renderer leaves it here.
      if (disposing)
        ListItemSwipeHandler.Instance.ItemSwiped -= InstanceItemSwiped;
      base.Dispose(disposing);
    }

    protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      base.OnElementPropertyChanged(sender, e);

      if (e.Is(ExtendedListView.EditModeProperty))
      {
	      // Switching edit mode clears any drag flag and calls ResetView on the shared swipe
	      // handler.
	      _dragInProgress = false;
	      ListItemSwipeHandler.Instance.ResetView();
      }

      if (e.Is(Xamarin.Forms.ListView.ItemsSourceProperty))
      {
	      // A new source cancels the pending delayed reset and resets swipes at once.
	      _timer.Cancel();
	      ListItemSwipeHandler.Instance.ResetSwipes();
      }
    }

    private void InstanceItemSwiped(object sender, ItemSwipedArgs e)
    {
	    // Every subscribed renderer hears every swipe, so comparing e.ListView with Control drops
	    // events from other lists.
	    if (_extendedListView.EditMode || e.ListView != Control)
	    {
		    return;
	    }

	    var list = Element?.ItemsSource as IList;

	    // A swipe that left the row hidden requests a delete. The position is mapped and checked
	    // against the item count, counted across all groups when grouping is on.
	    if (!e.Visible && e.Position > DefaultIndex && list != null)
	    {
		    var listPosition = CalculatePosition(e.Position, list);
		    
		    var count = _extendedListView.IsGroupingEnabled
			    ? list.Cast<IEnumerable>().SelectMany(sublist => sublist.Cast<FirstLetterGroupableModel>()).Count()
			    : list.Count;

		    if (count > 0 && listPosition > DefaultIndex && listPosition < count)
		    {
			    var selectedItem = CalculateSelectedItem(list, listPosition);
			    if (selectedItem != null)
			    {
				    _extendedListView.RaiseItemDelete(selectedItem);
			    }
		    }
	    }

	    // The delayed reset starts after each swipe on this list, whether or not a delete was
	    // raised.
	    _timer.StartTimer(TimeSpan.FromMilliseconds(ResetTime), ListItemSwipeHandler.Instance.ResetSwipes);
    }

    private void ItemClicked(object sender, AdapterView.ItemClickEventArgs e)
    {
	    // The row is unchecked on every click so no selection stays. A tap is raised only when not
	    // in edit mode and no swipe is active.
	    Control.SetItemChecked(e.Position, false);
	    if (_extendedListView.EditMode || _swipeInProgress || ListItemSwipeHandler.Instance.SwipeInProgress)
	    {
		    return;
	    }

	    if (Element?.ItemsSource is IList)
	    {
		    var realItemPosition = CalculatePosition(e.Position, (IList) Element.ItemsSource);
		    var selectedItem = CalculateSelectedItem((IList) Element.ItemsSource, realItemPosition);
		    if (selectedItem != null)
		    {
			    _extendedListView.RaiseItemTapped(selectedItem);
		    }
	    }
    }

    /// <summary>
    /// Only with incremental loading on and outside a fling does it reset swipes and request the
    /// items between the first and last visible rows.
    /// </summary>
    private void ListViewScrollStateChanged(object sender, AbsListView.ScrollStateChangedEventArgs e)
    {
      if (!_extendedListView.IncrementalLoading)
      {
        return;
      }

      if (e.ScrollState == ScrollState.Fling)
      {
        return;
      }

      var listView = sender as AbsListView;
      ListItemSwipeHandler.Instance.ResetSwipes();

      var currentFirstVisible = listView.FirstVisiblePosition;
      var currentLastVisible = listView.LastVisiblePosition;

      if (currentFirstVisible == _recentFirstVisible && currentLastVisible == _recentLastVisible)
      {
        return;
      }

      _recentFirstVisible = currentFirstVisible;
      _recentLastVisible = currentLastVisible;

      _extendedListView.EnsureRange(IncrementalLoadingHelper.GetItemIndexByPosition(_extendedListView, currentFirstVisible, true),
	      IncrementalLoadingHelper.GetItemIndexByPosition(_extendedListView, currentLastVisible, false));
    }

    /// <summary>
    /// Subtracts one for the leading row, then one per group heading passed, until the remaining
    /// offset falls inside a group. With groups of 2 and 3 items, native position 5 becomes
    /// position 4 and remainder 4. Group one leaves position 3 and remainder 1, and group two
    /// returns 2, its first item in the flattened list. Position 1, the first heading, gives -1.
    /// </summary>
    private int CalculatePosition(int position, IList source)
    {
      if (_extendedListView.IsGroupingEnabled)
      {
        position--;
        var list = source.Cast<object>().ToList();
        var remainder = position;
        foreach (var subGroup in list)
        {
          if (subGroup is IList items)
          {
            position--;
            if (remainder <= items.Count)
            {
              return position;
            }
            else
            {
              remainder = remainder - (items.Count + 1);
            }
          }
        }

        // A position past every group, such as a footer, maps to no item.
        return DefaultIndex;
      }
      // Without grouping, only the leading row is skipped, so position 0 gives -1.
      return position - 1;
    }

    /// <summary>
    /// A grouped source is flattened in group order with each item cast to
    /// FirstLetterGroupableModel, matching the indices CalculatePosition produces. Any exception,
    /// such as for index -1 or one past the end, leaves null, which every caller treats as no item.
    /// </summary>
    private object CalculateSelectedItem(IList source, int position)
    {
      object selectedItem = null;
      try
      {
        if (_extendedListView.IsGroupingEnabled)
        {
          var list = source.Cast<IEnumerable>().SelectMany(subList => subList.Cast<FirstLetterGroupableModel>()).ToList();
          selectedItem = list[position];
        }
        else
        {
          selectedItem = source[position];
        }
      }
      catch (Exception)
      {
      }

      return selectedItem;
    }

    /// <summary>
    /// When swiping is allowed, the shared handler sees each touch first and its answer is stored
    /// in _swipeInProgress. A claimed swipe consumes the event; otherwise the list's own touch
    /// handling runs.
    /// </summary>
    public bool OnTouch(View v, MotionEvent e)
    {
	    bool swipingAvailable = _extendedListView.SwipeAvailable && !_extendedListView.EditMode;
	    _swipeInProgress = swipingAvailable ? ListItemSwipeHandler.Instance.OnListDispatchTouchEventListener(e) : false;
	    return _swipeInProgress ? _swipeInProgress : Control.OnTouchEvent(e);
    }
  }
}
