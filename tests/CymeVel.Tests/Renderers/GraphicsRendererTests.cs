/*
 * Creates each custom renderer the way Forms does for its element and checks what it draws. The
 * Canvas records every draw as text, such as a DrawArc with its box, start and sweep angles and
 * colour. The constructor starts the app first, so Forms and the renderer registrations are in
 * place before Platform.CreateRendererWithContext runs. Host.Advance and Host.RunPending drive
 * timers and posted work, so animations and redraw counts are checked without real waiting.
 */
using System;
using System.Linq;
using Android;
using Application = Android.App.Application;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Text;
using Android.Widget;
using CymeVel.Common.Controls;
using CymeVel.Droid.Controls;
using CymeVel.Droid.CustomRenderers;
using CymeVel.Tests.Network;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;
using Color = Xamarin.Forms.Color;
using ProgressBar = CymeVel.Common.Controls.ProgressBar;

namespace CymeVel.Tests.Renderers
{
	/// <summary>The drawing renderers, each created as Forms creates it for its element.</summary>
	public class GraphicsRendererTests
	{
		public GraphicsRendererTests()
		{
			// Forms.Init and the renderer registrations come with the app's start.
			StandIn.App<CymeVel.Common.App>();
		}

		/// <summary>
		/// Asserts the created renderer's type and returns it typed, so each test can reach its
		/// Control directly.
		/// </summary>
		internal static T Render<T>(VisualElement element) where T : class =>
			Assert.IsType<T>(Platform.CreateRendererWithContext(element, Application.Context));

		/// <summary>
		/// Draws the view on a new recording Canvas and returns its calls in drawing order.
		/// </summary>
		private static string[] Drawn(Android.Views.View view)
		{
			var canvas = new Canvas();
			view.Draw(canvas);
			return canvas.Calls.ToArray();
		}

		[Fact]
		public void BusyIndicatorSpinsASquareWheelInTheElementsColours()
		{
			var wheel = Render<BusyIndicatorRenderer>(new BusyIndicator { RimColor = Color.Red, BarColor = Color.Blue, CircleColor = Color.Lime, RimWidth = 3, BarWidth = 8 }).Control;
			Assert.Equal(("#FFFF0000", "#FF0000FF", "#FF00FF00", 3f, 8f), (wheel.RimColor.ToString(), wheel.BarColor.ToString(), wheel.CircleColor.ToString(), wheel.RimWidth, wheel.BarWidth));
			Assert.True(wheel.IsSpinning);

			// Measured at 200 by 120, the wheel takes the smaller side, 120, for both, so it stays
			// square.
			wheel.Layout(200, 120);
			Assert.Equal((120, 120), (wheel.Width, wheel.Height));
			Assert.Contains(Drawn(wheel), c => c.StartsWith("DrawArc 13,13,107,107 ") && c.EndsWith(" 120 #FF0000FF"));
			wheel.Text = "12%\nloading";
			// Text splits at the newline into two DrawText calls. The shorter first line starts
			// further right (45 against 25), and the second sits 20 lower.
			Assert.Equal(new[] { "DrawText 12% 45 56", "DrawText loading 25 76" }, Drawn(wheel).Where(c => c.StartsWith("DrawText")));

			// Laid out wider, then taller, than it measured (as a rotation does): the circle stays round and centred.
			wheel.Layout(0, 0, 200, 120);
			// The circle box stays 94 wide and moves right by half of the 80 extra width: 13 + 40
			// = 53 and 107 + 40 = 147. The taller layout below shifts it down the same way.
			Assert.Contains(Drawn(wheel), c => c.StartsWith("DrawArc 53,13,147,107 "));
			wheel.Layout(0, 0, 120, 200);
			Assert.Contains(Drawn(wheel), c => c.StartsWith("DrawArc 13,53,107,147 "));

			var redraws = wheel.InvalidateCount;
			// At 10 ms per step, 50 ms allows about five redraws, and at least four are required.
			Host.Advance(TimeSpan.FromMilliseconds(50));
			Assert.True(wheel.InvalidateCount >= redraws + 4, "a redraw every 10 ms while spinning");
			// One 50 ms step lets anything already scheduled run out; after that the count must
			// not change over the next 50 ms.
			wheel.StopSpinning();
			Host.Advance(TimeSpan.FromMilliseconds(50));
			redraws = wheel.InvalidateCount;
			Host.Advance(TimeSpan.FromMilliseconds(50));
			Assert.Equal(redraws, wheel.InvalidateCount);
		}

		[Fact]
		public void WheelDefaultsComeFromTheAppsAttributesAndColours()
		{
			// With no attribute set, the values below are the defaults; the bar and rim colours
			// have half alpha (0x80).
			var wheel = new DroidBusyIndicator(Application.Context, null);

			Assert.Equal((6f, 4f, 10, 120), (wheel.BarWidth, wheel.RimWidth, wheel.DelayMillis, wheel.BarLength));
			Assert.Equal(("#801E88E5", "#80FFFFFF", "#FFFFFFFF", "#FF000000"), (wheel.BarColor.ToString(), wheel.RimColor.ToString(), wheel.CircleColor.ToString(), wheel.ContourColor.ToString()));
		}

		[Fact]
		public void ProgressBarPassesEachPropertyToTheWheelAndDrawsItsSweep()
		{
			// ProgressValue is the sweep angle drawn from -90, the top of the circle: 180 draws a
			// half circle, and later 90 draws a quarter.
			var element = new ProgressBar { ProgressValue = 180 };
			var wheel = Render<ProgressBarRenderer>(element).Control;
			wheel.Layout(100, 100);
			Assert.False(wheel.IsSpinning);
			Assert.Contains("DrawArc 11,11,89,89 -90 180 #FF0000FF", Drawn(wheel));

			element.RimColor = Color.Red;
			element.BarColor = Color.Lime;
			element.CircleColor = Color.Blue;
			element.RimWidth = 2;
			element.BarWidth = 9;
			element.ProgressValue = 90;
			// Property changes on the element reach the wheel at once, without another layout.
			Assert.Equal(("#FFFF0000", "#FF00FF00", "#FF0000FF", 2f, 9f), (wheel.RimColor.ToString(), wheel.BarColor.ToString(), wheel.CircleColor.ToString(), wheel.RimWidth, wheel.BarWidth));
			Assert.Contains("DrawArc 11,11,89,89 -90 90 #FF00FF00", Drawn(wheel));
		}

		[Fact]
		public void ShapeAndShadowFollowTheirElements()
		{
			var circle = new ShapeView { Color = Color.Red, ShapeType = ShapeType.Circle };
			// The 10 by 20 element is drawn at 20 by 40, twice its size. The circle is centred at
			// (10, 20) with radius 10, half the smaller side.
			circle.Layout(new Rectangle(0, 0, 10, 20));
			Assert.Equal(new[] { "DrawCircle 10,20 10 #FFFF0000" }, Drawn(Render<ShapeRenderer>(circle).Control));
			var box = new ShapeView { Color = Color.Blue };
			box.Layout(new Rectangle(0, 0, 10, 20));
			Assert.Equal(new[] { "DrawRect 0,0,20,40 #FF0000FF" }, Drawn(Render<ShapeRenderer>(box).Control));

			var shadow = new DroidShadow { Elevation = 4, OuterPadding = 1.5, Color = Color.Blue };
			var frame = Render<DroidShadowRenderer>(shadow).Control;
			// OuterPadding 1.5 becomes 3 pixels of padding and 2 becomes 4, the same factor of 2
			// as the shapes. Elevation and Color go to the frame's first child.
			Assert.Equal(3, frame.PaddingLeft);
			Assert.Equal((4f, "#FF0000FF"), (frame.GetChildAt(0).Elevation, frame.GetChildAt(0).BackgroundColor.ToString()));
			shadow.OuterPadding = 2;
			shadow.Elevation = 1;
			shadow.Color = Color.Red;
			Assert.Equal((4, 1f, "#FFFF0000"), (frame.PaddingTop, frame.GetChildAt(0).Elevation, frame.GetChildAt(0).BackgroundColor.ToString()));
		}

		[Fact]
		public void AnimatedImagePlaysItsFramesAndReloadsThem()
		{
			var image = new AnimatedImage { FrameFilenameFormat = "icon", FrameCount = 3, FrameDuration = 80 };
			var control = Render<AnimatedImageRenderer>(image).Control;
			// The frames are loaded in posted work, so the background exists only after
			// RunPending.
			Host.RunPending();
			var animation = Assert.IsType<AnimationDrawable>(control.Background);
			Assert.Equal((3, 80, "icon"), (animation.NumberOfFrames, animation.GetDuration(2), animation.GetFrame(0).ResourceName));
			Assert.True(animation.IsRunning);

			// A new FrameCount reloads the animation with that many frames once the posted work
			// runs.
			image.FrameCount = 2;
			Host.RunPending();
			Assert.Equal(2, ((AnimationDrawable)control.Background).NumberOfFrames);

			// Without a FrameCount, no animation background is set.
			var none = Render<AnimatedImageRenderer>(new AnimatedImage { FrameFilenameFormat = "icon" }).Control;
			Host.RunPending();
			Assert.Null(none.Background);
		}

		[Fact]
		public void LabelsScrollFramesClipAndTheVolumeSliderHasItsThumb()
		{
			var label = Render<MarqueeLabelRenderer>(new Label { Text = "Morning Light" }).Control;
			// The label is a single-line marquee that repeats endlessly (-1) and is selected,
			// since a TextView scrolls its marquee only while selected.
			Assert.Equal((TextUtils.TruncateAt.Marquee, -1, true, true, 1), (label.Ellipsize, label.MarqueeRepeatLimit, label.SingleLine, label.Selected, label.Lines));

			var element = new Frame();
			var frame = Render<CymeVel.Droid.CustomRenderers.FrameRenderer>(element);
			frame.Layout(100, 50);
			var canvas = new Canvas();
			frame.Draw(canvas);
			// The frame clips to a rounded rectangle over its full 100 by 50 bounds, with radius
			// 10 before CornerRadius is set. CornerRadius 6 then gives 12, again a factor of 2.
			Assert.Equal((0f, 0f, 100f, 50f, 10f), (canvas.Clip.RoundRects[0].Rect.Left, canvas.Clip.RoundRects[0].Rect.Top, canvas.Clip.RoundRects[0].Rect.Right, canvas.Clip.RoundRects[0].Rect.Bottom, canvas.Clip.RoundRects[0].Rx));
			element.CornerRadius = 6;
			frame.Draw(canvas);
			Assert.Equal(12f, canvas.Clip.RoundRects[0].Ry);

			var slider = Render<VolumeSliderRenderer>(new VolumeSlider()).Control;
			// The slider's thumb is the volume_slider_thumb drawable resource.
			Assert.Equal("volume_slider_thumb", slider.Thumb.ResourceName);
		}
	}
}
