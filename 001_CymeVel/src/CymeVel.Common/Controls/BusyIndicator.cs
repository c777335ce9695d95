/*
 * Holds the look of a progress wheel as bindable properties with defaults, which ProgressBar
 * inherits and extends with a progress value. Each wrapper reads and writes its BindableProperty,
 * so XAML, styles and bindings share one value.
 */
using Xamarin.Forms;

namespace CymeVel.Common.Controls
{
	/// <summary>
	/// A spinning progress wheel.
	/// </summary>
	public class BusyIndicator : View
	{
		/// <summary>
		/// The colours default to a white rim, a blue bar and a transparent centre circle.
		/// </summary>
		public static readonly BindableProperty RimColorProperty =
			BindableProperty.Create(nameof(RimColor), typeof(Color), typeof(BusyIndicator), Color.White);

		public Color RimColor
		{
			get => (Color)GetValue(RimColorProperty);
			set => SetValue(RimColorProperty, value);
		}

		public static readonly BindableProperty BarColorProperty =
			BindableProperty.Create(nameof(BarColor), typeof(Color), typeof(BusyIndicator), Color.Blue);

		public Color BarColor
		{
			get => (Color)GetValue(BarColorProperty);
			set => SetValue(BarColorProperty, value);
		}

		public static readonly BindableProperty CircleColorProperty =
			BindableProperty.Create(nameof(CircleColor), typeof(Color), typeof(BusyIndicator), Color.Transparent);

		public Color CircleColor
		{
			get => (Color)GetValue(CircleColorProperty);
			set => SetValue(CircleColorProperty, value);
		}

		/// <summary>
		/// The 4f and 6f literals matter: BindableProperty.Create throws when a default's type does
		/// not match typeof(float). With these defaults the bar is wider than the rim.
		/// </summary>
		public static readonly BindableProperty RimWidthProperty =
			BindableProperty.Create(nameof(RimWidth), typeof(float), typeof(BusyIndicator), 4f);

		public float RimWidth
		{
			get => (float)GetValue(RimWidthProperty);
			set => SetValue(RimWidthProperty, value);
		}

		public static readonly BindableProperty BarWidthProperty =
			BindableProperty.Create(nameof(BarWidth), typeof(float), typeof(BusyIndicator), 6f);

		public float BarWidth
		{
			get => (float)GetValue(BarWidthProperty);
			set => SetValue(BarWidthProperty, value);
		}
	}
}
