/*
 * Draws a DroidShadow as a FrameLayout holding one child View. The child carries the color and the
 * Android elevation that casts the shadow. Padding on the frame, converted from dp to pixels,
 * leaves room around the child for the shadow. The three setters run once after the native control
 * is set, then singly as their bindable properties change.
 */
using System.ComponentModel;
using CymeVel.Common.Controls;
using CymeVel.Droid.CustomRenderers;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Android.Widget;
using Android.Graphics;
using Android.Content;
using Android.Views;
using Android.Util;
using Xamarin.Forms.Internals;
using Color = Xamarin.Forms.Color;

[assembly: ExportRenderer (typeof(DroidShadow), typeof(DroidShadowRenderer))]
namespace CymeVel.Droid.CustomRenderers
{
	public partial class DroidShadowRenderer : ViewRenderer<DroidShadow, FrameLayout>
	{
		protected override void OnElementChanged (ElementChangedEventArgs<DroidShadow> e)
		{
			base.OnElementChanged (e);

			if (Control == null && Element != null)
			{
				var frameLayout = new FrameLayout (Context);
				var view = new Android.Views.View(Context);
				frameLayout.AddView (view);

				// SetNativeControl must come first, because every setter reads Control and its
				// first child.
				SetNativeControl (frameLayout);

				SetOuterPadding ();
				SetElevation ();
				SetColor ();
			}
		}

		protected override void OnElementPropertyChanged (object sender, PropertyChangedEventArgs e)
		{
			base.OnElementPropertyChanged (sender, e);

			if (e.PropertyName == DroidShadow.ElevationProperty.PropertyName)
				SetElevation ();
			else if (e.PropertyName == DroidShadow.OuterPaddingProperty.PropertyName)
				SetOuterPadding ();
			else if (e.PropertyName == DroidShadow.ColorProperty.PropertyName)
				SetColor ();
		}

		private void SetColor()
		{
			Control.GetChildAt (0).SetBackgroundColor (Element.Color.ToAndroid ());
		}

		/// <summary>
		/// Converts density-independent units to whole pixels using the display density; the cast
		/// truncates any fraction. For example, 8 dp at density 2.0 gives 16 pixels, and 8.3 dp
		/// gives 16 after truncating 16.6.
		/// </summary>
		private int DpToPixels(double input)
		{
			return (int) TypedValue.ApplyDimension (ComplexUnitType.Dip, (float)input, Resources.DisplayMetrics);
		}

		private void SetOuterPadding()
		{
			var padding = DpToPixels (Element.OuterPadding);
			Control.SetPadding (padding, padding, padding, padding);
		}

		private void SetElevation()
		{
			// Elevation goes on the child, not the frame, so the shadow is cast inside the frame's
			// padding.
			Control.GetChildAt (0).Elevation = Element.Elevation;
		}
	}
}
