/*
 * Declares a shadowed view's elevation, colour and outer padding as bindable properties, each read
 * and written through its BindableProperty.
 */
using Xamarin.Forms;

namespace CymeVel.Common.Controls
{
	/// <summary>
	/// A coloured view that casts a shadow of the given elevation, inside an outer padding in dp.
	/// </summary>
	public class DroidShadow : View
	{
		/// <summary>
		/// Elevation defaults to 0f, the float that typeof(float) requires. The padding default 0.0
		/// is likewise a double.
		/// </summary>
		public static readonly BindableProperty ElevationProperty =
			BindableProperty.Create(nameof(Elevation), typeof(float), typeof(DroidShadow), 0f);

		public float Elevation
		{
			get => (float)GetValue(ElevationProperty);
			set => SetValue(ElevationProperty, value);
		}

		public static readonly BindableProperty OuterPaddingProperty =
			BindableProperty.Create(nameof(OuterPadding), typeof(double), typeof(DroidShadow), 0.0);

		public double OuterPadding
		{
			get => (double)GetValue(OuterPaddingProperty);
			set => SetValue(OuterPaddingProperty, value);
		}

		/// <summary>
		/// White unless set.
		/// </summary>
		public static readonly BindableProperty ColorProperty =
			BindableProperty.Create(nameof(Color), typeof(Color), typeof(DroidShadow), Color.White);

		public Color Color
		{
			get => (Color)GetValue(ColorProperty);
			set => SetValue(ColorProperty, value);
		}
	}
}
