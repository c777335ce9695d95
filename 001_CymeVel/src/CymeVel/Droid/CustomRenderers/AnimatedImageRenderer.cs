/*
 * Plays a frame-by-frame animation behind an AnimatedImage on Android. LoadAnimation runs when an
 * element first arrives with a native control, and again when the frame count, filename format or
 * frame duration changes. It builds an AnimationDrawable from drawable resources and starts it as
 * the control's background.
 */
using System.ComponentModel;
using CymeVel.Common.Controls;
using CymeVel.Common.Utils;
using CymeVel.Droid.CustomRenderers;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(AnimatedImage), typeof(AnimatedImageRenderer))]
namespace CymeVel.Droid.CustomRenderers
{
  public class AnimatedImageRenderer : ImageRenderer
  {
    protected override void OnElementChanged(ElementChangedEventArgs<Image> e)
    {
      base.OnElementChanged(e);
      if (Control != null && e.NewElement != null)
      {
        LoadAnimation();
      }
    }

    protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      base.OnElementPropertyChanged(sender, e);

      if (Control == null)
      {
        return;
      }

      if (e.Is(AnimatedImage.FrameCountProperty, AnimatedImage.FrameFilenameFormatProperty, AnimatedImage.FrameDurationProperty))
      {
        LoadAnimation();
      }
    }

    private void LoadAnimation()
    {
      var animatedImage = Element as AnimatedImage;
      var duration = animatedImage.FrameDuration;
      // With no frames or no format, nothing runs and the current background stays as it is.
      if (animatedImage.FrameCount < 1 || string.IsNullOrEmpty(animatedImage.FrameFilenameFormat))
      {
        return;
      }

      Device.BeginInvokeOnMainThread(() =>
      {
        var animationDrawable = new Android.Graphics.Drawables.AnimationDrawable();
        // Frames are indexed from 0 to FrameCount - 1, and each index is formatted into
        // FrameFilenameFormat to name its drawable. With FrameCount 3, the format gets 0, 1 and 2,
        // and each frame shows for FrameDuration.
        for (var i = 0; i < animatedImage.FrameCount; i++)
        {
          animationDrawable.AddFrame(ResourceManager.GetDrawable(Resources, string.Format(animatedImage.FrameFilenameFormat, i)), duration);
        }

        Control.Background = animationDrawable;
        animationDrawable.Start();
      });
    }
  }
}
