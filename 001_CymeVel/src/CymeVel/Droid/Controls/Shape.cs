using Android.Content;
using Android.Graphics;
using Android.Views;
using CymeVel.Common.Controls;
using Xamarin.Forms.Platform.Android;

namespace CymeVel.Droid.Controls
{
	/// <summary>
	/// Draws its ShapeView, a box or a circle filling the view, at the given screen density.
	/// </summary>
	public class Shape : View
	{
		private readonly float _density;

		public Shape(float density, Context context) : base(context)
		{
			_density = density;
		}

		public ShapeView ShapeView { get; set; }

		protected override void OnDraw(Canvas canvas)
		{
			base.OnDraw(canvas);

			var paint = new Paint { AntiAlias = true, Color = ShapeView.Color.ToAndroid() };
			var width = (float)ShapeView.Width * _density;
			var height = (float)ShapeView.Height * _density;
			if (ShapeView.ShapeType == ShapeType.Circle)
			{
				canvas.DrawCircle(width / 2, height / 2, System.Math.Min(width, height) / 2, paint);
			}
			else
			{
				canvas.DrawRect(new RectF(0, 0, width, height), paint);
			}
		}
	}
}
