/*
 * Shows a BusyIndicator as a spinning DroidBusyIndicator, created once per renderer with the
 * element's colors and widths copied in at that moment.
 */
using CymeVel.Common.Controls;
using CymeVel.Droid.Controls;
using CymeVel.Droid.CustomRenderers;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer (typeof(BusyIndicator), typeof(BusyIndicatorRenderer))]
namespace CymeVel.Droid.CustomRenderers
{
	public class BusyIndicatorRenderer : ViewRenderer<BusyIndicator, DroidBusyIndicator>
	{
		protected override void OnElementChanged (ElementChangedEventArgs<BusyIndicator> e)
		{
			base.OnElementChanged (e);

			// The Control check keeps a renderer that gets a new element from building a second
			// indicator.
			if (Control == null && Element != null)
			{
				var view = new DroidBusyIndicator (Context, null);
				view.RimColor = Element.RimColor.ToAndroid ();
				view.BarColor = Element.BarColor.ToAndroid ();
				view.CircleColor = Element.CircleColor.ToAndroid ();
				view.RimWidth = Element.RimWidth;
				view.BarWidth = Element.BarWidth;

				view.StartSpinning ();

				this.SetNativeControl (view);
			}
		}
	}
}
