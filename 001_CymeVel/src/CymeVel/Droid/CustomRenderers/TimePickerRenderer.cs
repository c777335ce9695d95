/*
 * Replaces the Forms time picker's tap behaviour with an Android TimePickerDialog. On attach it
 * sets the element's display format from the device's 24-hour setting and registers
 * ShowTimePickerDialog through a ClickWrapper. The dialog opens at the element's current hours and
 * minutes and calls OnTimeSet, which writes the chosen time back to the element.
 */
using System;
using Android.App;
using Android.Widget;
using CymeVel.Droid.Utils;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using TimePicker = Xamarin.Forms.TimePicker;

[assembly: ExportRenderer(typeof(TimePicker), typeof(CymeVel.Droid.CustomRenderers.TimePickerRenderer))]
namespace CymeVel.Droid.CustomRenderers
{
    [Obsolete]
    public class TimePickerRenderer : Xamarin.Forms.Platform.Android.TimePickerRenderer, Android.Views.View.IOnClickListener, TimePickerDialog.IOnTimeSetListener
    {
        public void ShowTimePickerDialog()
        {
            var alert = new TimePickerDialog(Context, this, Element.Time.Hours, Element.Time.Minutes, Android.Text.Format.DateFormat.Is24HourFormat(Context));
            alert.Show();
        }

        public void OnTimeSet(Android.Widget.TimePicker view, int hourOfDay, int minute)
        {
            // Seconds are always 0; for example, hour 14 and minute 5 give 14:05:00.
            var timeSpan = new TimeSpan(hourOfDay, minute, 0);
            Element.Time = timeSpan;
        }

        protected override void OnElementChanged(ElementChangedEventArgs<TimePicker> e)
        {
            base.OnElementChanged(e);

            if (Control == null || Element == null)
                return;

            // For example, 14:05 is shown as '14:05' in 24-hour mode and '02:05 PM' otherwise.
            if (Android.Text.Format.DateFormat.Is24HourFormat(Context))
            {
                Element.Format = ("HH:mm");
            }
            else
            {
                Element.Format = ("hh:mm tt");
            }

            Control.SetOnClickListener(new ClickWrapper(this.ShowTimePickerDialog));
            Control.Gravity = RendererTextAlignmentHelper.SetAlignmentFromHorizontalOptions(Element);
        }

        void Android.Views.View.IOnClickListener.OnClick(Android.Views.View v)
        {
        }
    }
}
