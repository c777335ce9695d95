/*
 * Makes every Xamarin.Forms Label on Android a single-line text view that scrolls overflowing text
 * as a marquee.
 */
using Android.Text;
using Android.Views;
using Android.Widget;
using CymeVel.Droid.CustomRenderers;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(Label), typeof(MarqueeLabelRenderer))]
namespace CymeVel.Droid.CustomRenderers
{
    public class MarqueeLabelRenderer : LabelRenderer
    {
        /// <summary>
        /// Android treats a repeat limit of -1 as repeating without end.
        /// </summary>
        private const int MarqueeForever = -1;

        protected override void OnElementChanged(ElementChangedEventArgs<Label> e)
        {
            base.OnElementChanged(e);

            if (Control != null)
            {
                Control.Ellipsize = TextUtils.TruncateAt.Marquee;
                Control.SetMarqueeRepeatLimit(MarqueeForever);
                Control.SetSingleLine(true);
                // Android only runs a marquee on a selected view.
                Control.Selected = true;
                Control.SetLines(1);
            }
        }
    }
}
