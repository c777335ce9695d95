/*
 * Exercises the list renderers by driving the native list with clicks, long clicks, drag drops,
 * touch sequences and scroll states, then checking which events the shared list control raises. As
 * the class summary says, native row 0 is a header, so item i sits at row i + 1, and Cell picks
 * the cell view inside a row. Items and List build artist lists with a label template, optionally
 * grouped. One test also checks that a disposed swipe renderer can be garbage collected.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Android.Views;
using Android.Widget;
using CymeVel.Common.Controls;
using CymeVel.Common.Models;
using CymeVel.Common.Utils;
using CymeVel.Droid.CustomRenderers;
using CymeVel.Tests.Network;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;
using static CymeVel.Tests.Renderers.GraphicsRendererTests;
using Application = Android.App.Application;
using Host = Android.Host;
using Label = Xamarin.Forms.Label;

namespace CymeVel.Tests.Renderers
{
	/// <summary>The list renderers with their rows as the host keeps them: a header row first, then the cells.</summary>
	public class ListRendererTests
	{
		public ListRendererTests()
		{
			StandIn.App<CymeVel.Common.App>();
		}

		private static List<Artist> Items(params string[] names) => names.Select(n => new Artist { Name = n }).ToList();

		private static ExtendedListView List(object items, bool grouped = false) =>
			new ExtendedListView { IsGroupingEnabled = grouped, ItemsSource = (System.Collections.IEnumerable)items, ItemTemplate = new DataTemplate(() => new ExtendedViewCell { View = new Label() }) };

		/// <summary>
		/// Each native row wraps the cell, so the cell view is the row's first child.
		/// </summary>
		private static Android.Views.View Cell(Android.Widget.ListView rows, int position) => ((ViewGroup)rows.GetChildAt(position)).GetChildAt(0);

		[Fact]
		public void TapsAndLongTapsMapRowsToItemsButNotInEditMode()
		{
			var items = Items("A", "B", "C");
			var list = List(items);
			var tapped = new List<object>();
			list.ItemTapped += (s, item) => tapped.Add(item);
			list.ItemLongTapped += (s, item) => tapped.Add(item);
			var rows = Render<ExtendedListViewRenderer>(list).Control;

			rows.PerformItemClick(2);
			rows.PerformItemLongClick(3);
			// The header offset at work: row 2 maps to items[1], and the long click on row 3 maps
			// to items[2].
			Assert.Equal(new object[] { items[1], items[2] }, tapped);

			var groups = new List<List<Artist>> { Items("A1", "A2"), Items("B1", "B2") };
			var grouped = List(groups, grouped: true);
			grouped.ItemTapped += (s, item) => tapped.Add(item);
			var groupRows = Render<ExtendedListViewRenderer>(grouped).Control;
			tapped.Clear();
			groupRows.PerformItemClick(2);
			groupRows.PerformItemClick(5);
			// Grouped rows go list header 0, group A header 1, A1 2, A2 3, group B header 4, B1 5,
			// so rows 2 and 5 map to A1 and B1.
			Assert.Equal(new object[] { groups[0][0], groups[1][0] }, tapped);

			list.EditMode = true;
			rows.PerformItemClick(2);
			// In edit mode the tap is ignored and the count stays at 2.
			Assert.Equal(2, tapped.Count);
		}

		[Fact]
		public void DragInEditModeMovesTheRowUnlessDroppedInPlace()
		{
			var list = List(Items("A", "B", "C", "D"));
			list.EditMode = true;
			list.RearrangeAvailable = true;
			var moves = new List<(int, int)>();
			list.ItemMoved += (s, move) => moves.Add(move);
			var rows = Render<ExtendedListViewRenderer>(list).Control;

			// In edit mode with rearranging on, a long click starts a drag and reports it as
			// handled.
			Assert.True(rows.PerformItemLongClick(1));
			// The drop on row 3 carries the drag data from row 1, so the move is reported as (1,
			// 3) in row positions.
			Cell(rows, 3).DispatchDragEvent(new DragEvent(DragAction.Drop, rows.GetChildAt(1).LastDrag));
			rows.PerformItemLongClick(2);
			// A drop on the same row it started from reports no move.
			Cell(rows, 2).DispatchDragEvent(new DragEvent(DragAction.Drop, rows.GetChildAt(2).LastDrag));

			Assert.Equal(new[] { (1, 3) }, moves);
		}

		[Fact]
		public void SwipingARowAwayDeletesItsItemThenTheRowsReset()
		{
			var items = Items("A", "B", "C");
			var list = List(items);
			list.SwipeAvailable = true;
			var deleted = new List<object>();
			var tapped = new List<object>();
			list.ItemDelete += (s, item) => deleted.Add(item);
			list.ItemTapped += (s, item) => tapped.Add(item);
			var rows = Render<ExtendedListViewRenderer>(list).Control;
			var cell = Cell(rows, 2);
			// Gives the cell a width of 300, which the asserted positions below are measured
			// against.
			cell.Layout(300, 50);

			var down = MotionEvent.Obtain(0, 0, MotionEventActions.Down, 10, 10, 0);
			cell.DispatchTouchEvent(down);
			rows.DispatchTouchEvent(down);
			rows.PerformItemClick(2);
			foreach (var x in new[] { 30f, 100f, 200f })
				rows.DispatchTouchEvent(MotionEvent.Obtain(0, 0, MotionEventActions.Move, x, 10, 0));
			rows.DispatchTouchEvent(MotionEvent.Obtain(0, 0, MotionEventActions.Up, 200, 10, 0));
			Host.Advance(TimeSpan.FromMilliseconds(200));

			Assert.Empty(tapped);
			Assert.Equal(new object[] { items[1] }, deleted);
			// The swiped cell slides fully off to the right, its full width of 300.
			Assert.Equal(300f, cell.GetX());
			Host.Advance(TimeSpan.FromMilliseconds(750));
			// After a further 750 ms the rows reset and the cell returns to 0.
			Assert.Equal(0f, cell.GetX());

			// Flung away to the left, then dragged back a little before the rows reset and let go without a fling: it stays hidden.
			foreach (var (from, moves) in new[] { (290f, new[] { 270f, 200f, 100f }), (100f, new[] { 120f }) })
			{
				var press = MotionEvent.Obtain(0, 0, MotionEventActions.Down, from, 10, 0);
				cell.DispatchTouchEvent(press);
				rows.DispatchTouchEvent(press);
				foreach (var x in moves)
					rows.DispatchTouchEvent(MotionEvent.Obtain(0, 0, MotionEventActions.Move, x, 10, 0));
				rows.DispatchTouchEvent(MotionEvent.Obtain(0, 0, MotionEventActions.Up, moves.Last(), 10, 0));
				Host.Advance(TimeSpan.FromMilliseconds(200));
			}
			Assert.Equal(new object[] { items[1], items[1] }, deleted);
			// The second gesture deletes B again and leaves the cell at -300, off to the left.
			Assert.Equal(-300f, cell.GetX());

			// A page's list closed: its disposed renderer is not kept by the handler every list shares.
			var closed = ClosedSwipeList();
			// Collect, run finalizers, then collect again, so anything released by finalizers is
			// freed before the check.
			GC.Collect();
			GC.WaitForPendingFinalizers();
			GC.Collect();
			Assert.False(closed.IsAlive);
		}

		/// <summary>
		/// Kept out of line so no reference to the renderer is left in the test's own frame.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static WeakReference ClosedSwipeList()
		{
			var list = List(Items("A"));
			list.SwipeAvailable = true;
			var renderer = Render<ExtendedListViewRenderer>(list);
			renderer.Dispose();
			return new WeakReference(renderer);
		}

		[Fact]
		public void IncrementalLoadingAsksForTheVisibleRangeButNotDuringAFling()
		{
			var list = List(Items("A", "B", "C", "D", "E", "F", "G", "H"));
			list.IncrementalLoading = true;
			var ranges = new List<(int, int)>();
			list.RangeRequested += (s, range) => ranges.Add(range);
			var rows = Render<ExtendedListViewRenderer>(list).Control;

			rows.ScrollTo(3, 6, ScrollState.Fling);
			rows.ScrollTo(3, 6, ScrollState.Idle);
			rows.ScrollTo(3, 6, ScrollState.Idle);

			// The fling reports (-1, -1); the first idle scroll over rows 3 to 6 reports items 2
			// to 5; the repeated idle scroll adds nothing.
			Assert.Equal(new[] { (-1, -1), (2, 5) }, ranges);
		}

		[Fact]
		public void IncrementalListCancelsSelectionUntilAllowedAndAsksForEachNewRangeOnce()
		{
			var list = new IncrementalListView { AllowsSelection = false, ItemsSource = Items("A", "B", "C", "D", "E", "F") };
			var ranges = new List<(int, int)>();
			list.RangeRequested += (s, range) => ranges.Add(range);
			var rows = Render<IncrementalListViewRenderer>(list).Control;

			rows.PerformItemClick(2);
			// While selection is not allowed, clicking a row leaves nothing checked.
			Assert.Empty(rows.CheckedPositions);
			list.AllowsSelection = true;
			rows.PerformItemClick(3);
			Assert.Contains(3, rows.CheckedPositions);

			rows.ScrollTo(1, 4, ScrollState.Idle);
			rows.ScrollTo(1, 4, ScrollState.TouchScroll);
			rows.ScrollTo(2, 5, ScrollState.Idle);
			// Rows 1 to 4 report (0, 4), the touch scroll reports nothing, and rows 2 to 5 report
			// (1, 5), each once.
			Assert.Equal(new[] { (0, 4), (1, 5) }, ranges);
		}

		[Fact]
		public void LongTapEffectRunsTheCommandUntilDetached()
		{
			var parameters = new List<object>();
			// The recognizer's command collects its parameter, so each run of the command can be
			// counted.
			var effect = new LongTapHelperEffect { Recognizer = new LongTapGestureRecognizer { Command = new Command<object>(parameters.Add), CommandParameter = "now playing" } };
			var label = new Label();
			var text = Render<MarqueeLabelRenderer>(label).Control;

			label.Effects.Add(effect);
			Assert.True(text.PerformLongClick());
			// With the effect attached, a long click is handled and passes the command parameter.
			Assert.Equal(new object[] { "now playing" }, parameters);

			label.Effects.Remove(effect);
			// Once the effect is removed, a long click is no longer handled and the command does
			// not run again.
			Assert.False(text.PerformLongClick());
			Assert.Single(parameters);
		}
	}
}
