/*
 * Converts Forms colors to Android colors, either from an application resource key or from the
 * common enabled/disabled text color rule.
 */
using Android.Graphics;
using Android.Widget;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using CymeVel.Common.Utils;

namespace CymeVel.Droid.Utils
{
	public static class UIColorHelper
	{
		public static Android.Graphics.Color FromResource(string resourceKey)
		{
			// The cast throws if the resource entry is not a Forms Color.
			return ((Xamarin.Forms.Color)Application.Current.Resources[resourceKey]).ToAndroid();
		}

		public static Android.Graphics.Color GetDisabledEnabledTextColor(EditText control)
		{
			return CommonUIColorHelper.GetDisabledEnabledTextColor(control.Enabled).ToAndroid();
		}
	}
}
