/*
 * These tests build MainActivity directly. They check that back presses and configuration changes
 * reach the activity's event subscribers, and that KeyboardService hides the soft keyboard only
 * when some view holds focus.
 */
using Android.Content;
using Android.Content.Res;
using Android.Views;
using Android.Views.InputMethods;
using CymeVel.Droid;
using CymeVel.Droid.Services;
using Xunit;

namespace CymeVel.Tests.App
{
	public class ActivityEventTests
	{
		[Fact]
		public void BackButtonGoesToTheSubscriberWithTheDefaultActionAndConfigurationChangesAreRaised()
		{
			var activity = new MainActivity();
			// A back press with no BackButtonPressed subscriber must not throw; the test fails
			// here if it does.
			activity.OnBackPressed();

			System.Action defaultAction = null;
			activity.BackButtonPressed += (s, action) => defaultAction = action;
			Configuration changed = null;
			activity.DeviceConfigurationChanged += (s, configuration) => changed = configuration;

			activity.OnBackPressed();
			var configuration = new Configuration();
			activity.OnConfigurationChanged(configuration);

			// The subscriber receives a default action to run, and the same Configuration object
			// passed to OnConfigurationChanged.
			Assert.NotNull(defaultAction);
			Assert.Same(configuration, changed);
		}

		[Fact]
		public void HideKeyboardHidesItForTheFocusedViewOnly()
		{
			var activity = new MainActivity();
			var keyboard = (InputMethodManager)activity.GetSystemService(Context.InputMethodService);
			var focused = new View(activity);
			keyboard.ShowSoftInput(focused, ShowFlags.Implicit);

			// No view has requested focus yet, so HideKeyboard leaves the keyboard shown.
			new KeyboardService().HideKeyboard();
			Assert.True(keyboard.IsKeyboardShown);

			focused.RequestFocus();
			new KeyboardService().HideKeyboard();
			Assert.False(keyboard.IsKeyboardShown);
		}
	}
}
