/*
 * Shows the shared ProgressBar control with a DroidBusyIndicator on Android. The native view is
 * created once and registered with SetNativeControl. Each Update method then copies one element
 * property to it. Afterwards a property change runs only the matching Update method, with
 * ProgressValue passed through SetProgress.
 */
using CymeVel.Common.Controls;
using CymeVel.Droid.Controls;
using CymeVel.Droid.CustomRenderers;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using System.ComponentModel;
using ProgressBar = CymeVel.Common.Controls.ProgressBar;

[assembly: ExportRenderer (typeof(ProgressBar), typeof(ProgressBarRenderer))]
namespace CymeVel.Droid.CustomRenderers
{
	public class ProgressBarRenderer : ViewRenderer<ProgressBar, DroidBusyIndicator>
	{
		protected override void OnElementChanged (ElementChangedEventArgs<ProgressBar> e)
		{
			base.OnElementChanged (e);

			if (Control == null && Element != null)
			{
				var progressBar = new DroidBusyIndicator (Context, null);

				// Registering the view first gives the Update methods a non-null Control to write
				// to.
				SetNativeControl (progressBar);

				UpdateRimColor ();
				UpdateBarColor ();
				UpdateCircleColor ();
				UpdateRimWidth ();
				UpdateBarWidth ();
				UpdateProgress ();
			}
		}

		protected override void OnElementPropertyChanged (object sender, PropertyChangedEventArgs e)
		{
			base.OnElementPropertyChanged (sender, e);

			// Each property name matches at most one branch, so one change updates one native
			// value.
			if (e.PropertyName == ProgressBar.RimColorProperty.PropertyName)
				UpdateRimColor ();
			else if (e.PropertyName == ProgressBar.BarColorProperty.PropertyName)
				UpdateBarColor ();
			else if (e.PropertyName == ProgressBar.CircleColorProperty.PropertyName)
				UpdateCircleColor ();
			else if (e.PropertyName == ProgressBar.RimWidthProperty.PropertyName)
				UpdateRimWidth ();
			else if (e.PropertyName == ProgressBar.BarWidthProperty.PropertyName)
				UpdateBarWidth ();
			else if (e.PropertyName == ProgressBar.ProgressValueProperty.PropertyName)
				UpdateProgress ();
		}

		void UpdateRimColor ()
		{
			Control.RimColor = Element.RimColor.ToAndroid ();
		}

		void UpdateBarColor ()
		{
			Control.BarColor = Element.BarColor.ToAndroid ();
		}

		void UpdateCircleColor ()
		{
			Control.CircleColor = Element.CircleColor.ToAndroid ();
		}

		void UpdateRimWidth ()
		{
			Control.RimWidth = Element.RimWidth;
		}

		void UpdateBarWidth ()
		{
			Control.BarWidth = Element.BarWidth;
		}

		void UpdateProgress ()
		{
			// SetProgress receives ProgressValue unchanged; any scaling is left to
			// DroidBusyIndicator.
			Control.SetProgress (Element.ProgressValue);
		}
	}
}
