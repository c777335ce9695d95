/*
 * Checks how the Android renderers turn shared input controls into native widgets: a text box's
 * keyboard action, input type, colour and typeface, an autocomplete search box's hint lookup,
 * popup rows and search command, and a time picker's hour format and dialog. Each test builds a
 * control, renders it with the Render helper imported from GraphicsRendererTests, then changes
 * control properties or fires native events and asserts what the other side sees. The constructor
 * sets up the App first, because xUnit builds a new test-class instance for every test.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Host = Android.Host;
using Android.Content;
using Android.Text;
using CymeVel.Common.Models;
using Android.Text.Format;
using Android.Views.InputMethods;
using Android.Widget;
using CymeVel.Common.Controls;
using CymeVel.Common.Utils;
using CymeVel.Droid;
using CymeVel.Droid.CustomRenderers;
using CymeVel.Tests.Network;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;
using InputTypes = Android.Text.InputTypes;
using ReturnType = CymeVel.Common.Controls.ReturnType;
using static CymeVel.Tests.Renderers.GraphicsRendererTests;
using Application = Android.App.Application;
using TimePicker = Xamarin.Forms.TimePicker;
using TimePickerDialog = Android.App.TimePickerDialog;

namespace CymeVel.Tests.Renderers
{
	public class InputRendererTests
	{
		public InputRendererTests()
		{
			StandIn.App<CymeVel.Common.App>();
		}

		[Fact]
		public void TextBoxKeysCompleteAndUnfocusAsItsReturnTypeSays()
		{
			var box = new TextBox { ReturnType = ReturnType.Search };
			var edit = Render<TextBoxRenderer>(box).Control;
			// A box rendered with no input settings gets the border background and plain text
			// input without suggestions.
			Assert.Equal((Resource.Drawable.edit_text_border, InputTypes.ClassText | InputTypes.TextFlagNoSuggestions), (edit.BackgroundResource, edit.InputType));
			Assert.Equal((ImeAction.Search, "Resend"), (edit.ImeOptions, edit.Hint));

			var completed = 0;
			var unfocused = 0;
			box.Completed += (s, e) => completed++;
			// Counts only requests to drop focus: a request with Focus true adds 0, one with Focus
			// false adds 1.
			box.FocusChangeRequested += (s, e) => unfocused += e.Focus ? 0 : 1;
			((IElementController)box).SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, true);
			edit.OnEditorAction(ImeAction.Search);
			// The Search action both completes the box and asks it to lose focus, so both counters
			// reach 1.
			Assert.Equal((1, 1), (completed, unfocused));

			box.ReturnType = ReturnType.Next;
			Assert.Equal(ImeAction.Next, edit.ImeOptions);
			edit.OnEditorAction(ImeAction.Next);
			// Next completes the box again, but the unfocus count stays at 1, so Next keeps the
			// focus.
			Assert.Equal((2, 1), (completed, unfocused));

			box.ReturnType = ReturnType.Go;
			Assert.Equal(ImeAction.Go, edit.ImeOptions);
			box.ReturnType = ReturnType.Send;
			Assert.Equal(ImeAction.Send, edit.ImeOptions);
			box.ReturnType = ReturnType.Default;
			// Default has no IME action of its own here and maps to Done.
			Assert.Equal(ImeAction.Done, edit.ImeOptions);

			box.IsEnabled = false;
			// The disabled colour comes from the shared helper called with false.
			Assert.Equal(CommonUIColorHelper.GetDisabledEnabledTextColor(false).ToAndroid(), edit.TextColor);
			Assert.Null(edit.Typeface);
			box.IsPassword = true;
			// The typeface is unset until password mode is turned on.
			Assert.NotNull(edit.Typeface);

			// A box made in password mode, or with a number keyboard, keeps that input type.
			Assert.Equal(InputTypes.ClassText | InputTypes.TextVariationPassword | InputTypes.TextFlagNoSuggestions, Render<TextBoxRenderer>(new TextBox { IsPassword = true }).Control.InputType);
			// A numeric keyboard switches the input class to numbers and keeps the no-suggestions
			// flag.
			Assert.Equal(InputTypes.ClassNumber | InputTypes.TextFlagNoSuggestions, Render<TextBoxRenderer>(new TextBox { Keyboard = Keyboard.Numeric }).Control.InputType);
		}

		[Fact]
		public void SearchBoxFiltersTheLastPhraseIntoRowsAndRunsTheSearch()
		{
			// A concurrent queue, because the hint function returns a task and may be called off
			// the test thread.
			var queried = new ConcurrentQueue<string>();
			// Bound before the renderer exists, as a page's binding does.
			var box = new DroidAutoCompleteTextBox
			{
				GetHintsFunc = phrase =>
				{
					queried.Enqueue(phrase);
					// One item of each kind, so that each one gets its own row layout.
					return Task.FromResult<IEnumerable<MusicItem>>(new MusicItem[] { new Artist { Name = "The Harbour" }, new Album { Name = "Harbour Lights", SecondaryName = "The Harbour" }, new Playlist { Name = "Mix" } });
				}
			};
			var text = Render<AutoCompleteTextBoxRenderer>(box).Control;

			text.Text = "Har";
			Thread.Sleep(100);
			text.Text = "harb";
			// The overlay is already visible before any hints have come back.
			Assert.True(box.IsOverlayVisible);
			// Each spin drains the host's pending work so the popup can open, giving up after 5
			// seconds.
			Assert.True(SpinWait.SpinUntil(() => { Host.RunPending(); return text.IsPopupShowing; }, 5000));
			Assert.Equal(new[] { "harb" }, queried);

			var rows = text.Adapter;
			Assert.Equal(3, rows.Count);
			Assert.Equal(new[] { Resource.Layout.searchbox_item_artist, Resource.Layout.searchbox_item_album, Resource.Layout.searchbox_item_playlist }, Enumerable.Range(0, 3).Select(rows.GetItemViewType));
			var row = rows.GetView(1, null, null);
			var name = (SpannableString)row.FindViewById<TextView>(Resource.Id.item_textView).TextFormatted;
			// The highlight covers the typed phrase: "harb" is 4 characters, so the span runs from
			// 0 to 4 on "Harbour Lights", matched without regard to case.
			Assert.Equal(("Harbour Lights", 0, 4), (name.ToString(), name.Spans.Single().Start, name.Spans.Single().End));
			Assert.Equal("The Harbour", row.FindViewById<TextView>(Resource.Id.item_secondary_name_textView).Text);

			text.Text = "harb\"";
			// A typed double quote is removed from the text.
			Assert.Equal("harb", text.Text);

			string searched = null;
			box.SearchCommand = new Command<string>(token => searched = token);
			text.RequestFocus();
			// Drains pending work so the keyboard opens after the focus request.
			Host.RunPending();
			var keyboard = (InputMethodManager)Application.Context.GetSystemService(Context.InputMethodService);
			Assert.True(keyboard.IsKeyboardShown);
			text.OnEditorAction(ImeAction.Search);
			Assert.Equal("harb", searched);
			Assert.False(box.IsOverlayVisible);
			// The Search action passes the current text to the command, then hides both the
			// overlay and the keyboard.
			Assert.False(keyboard.IsKeyboardShown);

			box.Clear();
			Assert.Equal(string.Empty, text.Text);

			box.GetHintsFunc = null;
			text.Text = "bol";
			// With no hint function, typing never leaves the popup open.
			Assert.True(SpinWait.SpinUntil(() => { Host.RunPending(); return !text.IsPopupShowing; }, 5000), "no function, no suggestions");
		}

		[Fact]
		public void TimePickerFollowsTheHostsHourFormatAndItsDialogSetsTheTime()
		{
			// Switches the host to 12-hour time, and the finally block switches it back even if an
			// assert fails.
			DateFormat.Use24HourFormat = false;
			try
			{
				var picker = new TimePicker { Time = new TimeSpan(7, 45, 0) };
				var field = Render<CymeVel.Droid.CustomRenderers.TimePickerRenderer>(picker).Control;
				Assert.Equal("hh:mm tt", picker.Format);

				field.PerformClick();
				var dialog = TimePickerDialog.Shown;
				// Clicking the field opens the dialog on the picker's current time, 7:45, in
				// 12-hour view.
				Assert.Equal((7, 45, false), (dialog.Hour, dialog.Minute, dialog.Is24HourView));
				dialog.Set(21, 5);
				// Setting 21:05 in the dialog writes it back to the picker as a TimeSpan.
				Assert.Equal(new TimeSpan(21, 5, 0), picker.Time);
			}
			finally
			{
				DateFormat.Use24HourFormat = true;
			}

			var picker24 = new TimePicker();
			Render<CymeVel.Droid.CustomRenderers.TimePickerRenderer>(picker24);
			// With 24-hour time back on, a new picker gets the 24-hour format.
			Assert.Equal("HH:mm", picker24.Format);
		}
	}
}
