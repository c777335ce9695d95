/*
 * Replaces the Forms Frame renderer so that, after the base drawing, the canvas is clipped to a
 * rounded rectangle the size of the view, using the element's corner radius or a default of 5 when
 * none is set.
 */
using Android.Content;
using Android.Graphics;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using FrameRenderer = Xamarin.Forms.Platform.Android.FrameRenderer;

[assembly: ExportRenderer(typeof(Frame), typeof(CymeVel.Droid.CustomRenderers.FrameRenderer))]
namespace CymeVel.Droid.CustomRenderers
{
    public class FrameRenderer : Xamarin.Forms.Platform.Android.FrameRenderer
    {
        private const float UndefinedCornerRadius = -1;
        private const float DefaultCornerRadius = 5;

        public FrameRenderer(Context context) : base(context)
        {
        }

        protected override void OnDraw(Canvas canvas)
        {
            base.OnDraw(canvas);
            DrawCanvas(canvas);
        }

        private void DrawCanvas(Canvas canvas)
        {
            // A corner radius of -1 means the element left it unset, so the default is used.
            // ClipToBorder converts the radius from device-independent units to pixels.
            var cornerRadius = Element.CornerRadius;
            if (cornerRadius == UndefinedCornerRadius)
            {
                cornerRadius = DefaultCornerRadius;
            }

            ClipToBorder(canvas, Width, Height, cornerRadius);
        }

        private void ClipToBorder(Canvas canvas, int width, int height, float cornerRadius)
        {
            // The rectangle covers the whole view, and the same radius is used on both axes, so
            // the corners are circular; the Path, direction and RectF are Java peers that are
            // disposed at the end of the block.
            using (Path clipPath = new Path())
            using (Path.Direction direction = Path.Direction.Cw)
            using (var rect = new RectF(0, 0, width, height))
            {
                var rx = Forms.Context.ToPixels(cornerRadius);
                var ry = Forms.Context.ToPixels(cornerRadius);
                clipPath.AddRoundRect(rect, rx, ry, direction);
                canvas.ClipPath(clipPath);
            }
        }
    }
}
