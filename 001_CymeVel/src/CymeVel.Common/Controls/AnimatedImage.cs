/*
 * Declares the bindable settings of a frame-by-frame image. Each property is a thin wrapper over
 * its BindableProperty, so values set from XAML, styles or bindings land in the same store the
 * wrapper reads.
 */
using Xamarin.Forms;

namespace CymeVel.Common.Controls
{
	/// <summary>
	/// An image that plays the numbered frame images FrameFilenameFormat names, FrameDuration ms each.
	/// </summary>
	public class AnimatedImage : Image
	{
		/// <summary>
		/// Defaults to 0, so no frames are declared until a count is set.
		/// </summary>
		public static readonly BindableProperty FrameCountProperty =
			BindableProperty.Create(nameof(FrameCount), typeof(int), typeof(AnimatedImage), 0);

		public int FrameCount
		{
			get => (int)GetValue(FrameCountProperty);
			set => SetValue(FrameCountProperty, value);
		}

		public static readonly BindableProperty FrameFilenameFormatProperty =
			BindableProperty.Create(nameof(FrameFilenameFormat), typeof(string), typeof(AnimatedImage), null);

		public string FrameFilenameFormat
		{
			get => (string)GetValue(FrameFilenameFormatProperty);
			set => SetValue(FrameFilenameFormatProperty, value);
		}

		/// <summary>
		/// Defaults to 100 ms per frame.
		/// </summary>
		public static readonly BindableProperty FrameDurationProperty =
			BindableProperty.Create(nameof(FrameDuration), typeof(int), typeof(AnimatedImage), 100);

		public int FrameDuration
		{
			get => (int)GetValue(FrameDurationProperty);
			set => SetValue(FrameDurationProperty, value);
		}
	}
}
