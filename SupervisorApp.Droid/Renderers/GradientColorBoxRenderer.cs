/*
 * Paints a two-color linear gradient behind a GradientColorBoxView on Android. OnElementChanged
 * copies the start color, end color and direction from the element into private properties on
 * first attach. DispatchDraw builds a gradient from them on every draw, fills the whole canvas
 * with it, then lets the base draw on top.
 */
using Android.Content;
using Android.Graphics.Drawables;
using SupervisorApp.CustomViews;
using SupervisorApp.Droid.Renderers;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(GradientColorBoxView), typeof(GradientColorBoxRenderer))]
namespace SupervisorApp.Droid.Renderers
{
    public class GradientColorBoxRenderer : VisualElementRenderer<BoxView>
    {
        public GradientColorBoxRenderer(Context context) : base(context)
        {
        }

        /// <summary>
        /// Assigned only in OnElementChanged, so later changes on the element are not picked up
        /// here.
        /// </summary>
        private Direction Direction { get; set; }
        private Color EndColor { get; set; }
        private Color StartColor { get; set; }

        protected override void DispatchDraw(Android.Graphics.Canvas canvas)
        {
            Android.Graphics.LinearGradient gradient;
            // Any direction other than LeftToRight runs top to bottom; e.g. a 200-pixel-wide view
            // goes from StartColor at x=0 to EndColor at x=200.
            if (Direction == Direction.LeftToRight)
                gradient = new Android.Graphics.LinearGradient(0, 0, Width, 0, StartColor.ToAndroid(), EndColor.ToAndroid(), Android.Graphics.Shader.TileMode.Mirror);
            else
                gradient = new Android.Graphics.LinearGradient(0, 0, 0, Height, StartColor.ToAndroid(), EndColor.ToAndroid(), Android.Graphics.Shader.TileMode.Mirror);

            var paint = new Android.Graphics.Paint() { Dither = true };
            paint.SetShader(gradient);
            // The fill comes before base.DispatchDraw so children are drawn over the gradient.
            canvas.DrawPaint(paint);
            base.DispatchDraw(canvas);
        }

        protected override void OnElementChanged(
            ElementChangedEventArgs<BoxView> e)
        {
            base.OnElementChanged(e);

            // Values are copied only on first attach, not when a renderer switches elements or
            // detaches.
            if (e.OldElement != null || Element == null)
                return;

            try
            {
                // For a plain BoxView the cast gives null, the catch absorbs the failure and
                // defaults stay.
                var boxView = e.NewElement as GradientColorBoxView;
                StartColor = boxView.StartColor;
                EndColor = boxView.EndColor;
                Direction = boxView.Direction;
            }
            catch (System.Exception)
            {
            }
        }
    }
}
