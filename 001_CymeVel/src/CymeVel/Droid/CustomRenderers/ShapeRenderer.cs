/*
 * Creates a native Shape view for a ShapeView the first time an element is attached, passing the
 * display density and a reference to the element.
 */
using Android.Graphics.Drawables;
using CymeVel.Common.Controls;
using CymeVel.Droid.CustomRenderers;
using CymeVel.Droid.Utils;
using CymeVel.Droid.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer (typeof(ShapeView), typeof(ShapeRenderer))]
namespace CymeVel.Droid.CustomRenderers
{
	public class ShapeRenderer : ViewRenderer<ShapeView, Shape>
	{
		protected override void OnElementChanged (ElementChangedEventArgs<ShapeView> e)
		{
			base.OnElementChanged (e);

			if (e.OldElement == null && Element != null)
			{
				var shape = new Shape (Resources.DisplayMetrics.Density, Context);
				shape.ShapeView = Element;
				SetNativeControl (shape);
			}
		}
    }
}
