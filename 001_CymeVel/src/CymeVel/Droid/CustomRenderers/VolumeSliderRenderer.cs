/*
 * Replaces the thumb of the Android seek bar behind a VolumeSlider with the volume_slider_thumb
 * drawable once the native control exists.
 */
using CymeVel.Common.Controls;
using CymeVel.Droid.CustomRenderers;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer (typeof(VolumeSlider), typeof(VolumeSliderRenderer))]
namespace CymeVel.Droid.CustomRenderers
{
	public class VolumeSliderRenderer : SliderRenderer
	{
		protected override void OnElementChanged (ElementChangedEventArgs<Slider> e)
		{
			base.OnElementChanged (e);

			if (Control != null)
			{
				Control.SetThumb (Context.GetDrawable (Resource.Drawable.volume_slider_thumb));
			}
		}
	}
}
