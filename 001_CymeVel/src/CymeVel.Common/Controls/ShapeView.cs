/*
 * Holds the shape kind and fill colour as bindable properties, which the Android Shape view reads
 * on each draw to paint a box or a circle.
 */
using Xamarin.Forms;

namespace CymeVel.Common.Controls
{
	/// <summary>
	/// A plain shape in one colour.
	/// </summary>
	public class ShapeView : View
	{
		/// <summary>
		/// Any value other than Circle, including the default, draws a box.
		/// </summary>
		public static readonly BindableProperty ShapeTypeProperty =
			BindableProperty.Create(nameof(ShapeType), typeof(ShapeType), typeof(ShapeView), ShapeType.Box);

		public ShapeType ShapeType
		{
			get => (ShapeType)GetValue(ShapeTypeProperty);
			set => SetValue(ShapeTypeProperty, value);
		}

		public static readonly BindableProperty ColorProperty =
			BindableProperty.Create(nameof(Color), typeof(Color), typeof(ShapeView), Color.Black);

		public Color Color
		{
			get => (Color)GetValue(ColorProperty);
			set => SetValue(ColorProperty, value);
		}
	}
}
