/*
 * Styles the TextBox entry on Android with a bordered background, no suggestions and a text color
 * that follows IsEnabled. It also maps ReturnType to the keyboard's action button. On an editor
 * action the entry unfocuses unless its return type is Next, then raises Completed. The action
 * handler moves from the old element to the new one on element changes.
 */
using System;
using System.ComponentModel;
using Android.Graphics;
using Android.Views.InputMethods;
using CymeVel.Common.Controls;
using CymeVel.Droid.CustomRenderers;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using ReturnType = CymeVel.Common.Controls.ReturnType;
using AndroidKeyboardFlags = Android.Text.InputTypes;
using Entry = Xamarin.Forms.Entry;

[assembly: ExportRenderer (typeof(CymeVel.Common.Controls.TextBox), typeof(TextBoxRenderer))]
namespace CymeVel.Droid.CustomRenderers
{
	[Obsolete]
    public class TextBoxRenderer : EntryRenderer
    {
		protected override void OnElementChanged (ElementChangedEventArgs<Entry> e)
		{
			base.OnElementChanged (e);

			if (Control != null)
			{
				Control.SetBackgroundResource (Resource.Drawable.edit_text_border);

				// Added to the input type the keyboard and password mode gave, so neither is lost.
				Control.InputType |= AndroidKeyboardFlags.TextFlagNoSuggestions;
                SetTextColor();
            }

			if (e.OldElement != null)
				Control.EditorAction -= OnEditorAction;

			if (e.NewElement != null)
			{
				var entry = Element as CymeVel.Common.Controls.TextBox;
				SetReturnType (entry);
				Control.EditorAction += OnEditorAction;
			}
		}

		protected override void OnElementPropertyChanged (object sender, PropertyChangedEventArgs e)
		{
			base.OnElementPropertyChanged (sender, e);

			if (e.PropertyName == CymeVel.Common.Controls.TextBox.ReturnTypeProperty.PropertyName)
				SetReturnType (Element as CymeVel.Common.Controls.TextBox);

            if (e.PropertyName == VisualElement.IsEnabledProperty.PropertyName)
                SetTextColor();

            if (e.PropertyName == Entry.IsPasswordProperty.PropertyName)
            {
                if (Element.IsPassword)
                {
                    // Password input makes Android switch the field to a monospace face, so
                    // setting IsPassword to true resets it to sans-serif.
                    Control.SetTypeface(Typeface.Create("sans-serif", TypefaceStyle.Normal), TypefaceStyle.Normal);
                }
            }
        }

		private void OnEditorAction (object sender, Android.Widget.TextView.EditorActionEventArgs args)
		{
			var entry = Element as CymeVel.Common.Controls.TextBox;
			// Next keeps focus so the keyboard can move on; any other return type unfocuses first.
			if (entry?.ReturnType != ReturnType.Next) entry?.Unfocus ();
			entry?.InvokeCompleted ();
		}

		private void SetReturnType (CymeVel.Common.Controls.TextBox entry)
		{
			switch (entry.ReturnType)
			{
				case ReturnType.Go:
					Control.ImeOptions = ImeAction.Go;
					break;
				case ReturnType.Next:
					Control.ImeOptions = ImeAction.Next;
					break;
				case ReturnType.Search:
					Control.ImeOptions = ImeAction.Search;
					// Search also sets the hint from a string resource.
					Control.SetHint(Resource.String.btn_resend);
					break;
				case ReturnType.Send:
					Control.ImeOptions = ImeAction.Send;
					break;
				// Any return type not listed above gets the Done action.
				default:
					Control.ImeOptions = ImeAction.Done;
					break;
			}
		}

        private void SetTextColor()
        {
            // The color comes from a helper given the native control, and is refreshed when
            // IsEnabled changes.
            Control.SetTextColor(Utils.UIColorHelper.GetDisabledEnabledTextColor(Control));
        }
    }
}
