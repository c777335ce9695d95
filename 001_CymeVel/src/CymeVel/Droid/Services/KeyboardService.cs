/*
 * Dismisses the Android soft keyboard by asking the system input method manager to hide input for
 * the window token of the main activity's focused view.
 */
using System;
using CymeVel.Common.Services;
using CymeVel.Common.Models;

namespace CymeVel.Droid.Services
{
    public class KeyboardService : IKeyboardService
    {
        public event EventHandler<KeyboardServiceEventArgs> KeyboardChanged;

        public void HideKeyboard()
        {
            var imm = (Android.Views.InputMethods.InputMethodManager)MainActivity.Instance.GetSystemService(Android.Content.Context.InputMethodService);
            var view = MainActivity.Instance.CurrentFocus;
            // With nothing focused, a new view built on the activity is used instead, so the
            // window token can be read without dereferencing null.
            if (view == null)
            {
                view = new Android.Views.View(MainActivity.Instance);
            }
            imm.HideSoftInputFromWindow(view.WindowToken, 0);
        }
    }
}
