/*
 * Draws a RoundedBoxView directly on the canvas. It first fills a rounded rectangle in Color,
 * shrunk by StrokeThickness on each side, and then strokes an outline in Stroke with width
 * StrokeThickness. Both shapes use CustomCornerRadius for each corner. The ExportRenderer
 * attribute makes this the renderer for RoundedBoxView.
 */
using Android.Content;
using Android.Graphics;
using Xamarin.Forms.Platform.Android;
using aBoxView = Xamarin.Forms.BoxView;
using aColor = Android.Graphics.Color;
using iBoxViewRenderer = Xamarin.Forms.Platform.Android.BoxRenderer;
using Color = Android.Graphics.Color;
using DalbeTro.Android.CustomRenderers;
using Xamarin.Forms;
using DalbeTro.Android.RendererHelpers;
using Android.Runtime;
using DalbeTro.Common.CustomControls;

[assembly: ExportRenderer(typeof(RoundedBoxView), typeof(RoundedBoxViewRenderer))]
namespace DalbeTro.Android.CustomRenderers
{
    [global::Android.Runtime.Preserve]
    public class RoundedBoxViewRenderer : iBoxViewRenderer
    {
        public RoundedBoxViewRenderer(Context context) : base(context) {
            // Clearing this flag stops Android from skipping Draw for a view with no content of
            // its own, so the override below runs.
            this.SetWillNotDraw(false);
        }

        public override void Draw(Canvas canvas)
        {
            // Any element that is not a RoundedBoxView draws nothing, not even the base drawing.
            if (!(Element is RoundedBoxView extendedBoxView))
                return;

            using (var baseRect = new global::Android.Graphics.Rect())
            {
                GetDrawingRect(baseRect);

                var rect = baseRect;
                var inset = extendedBoxView.StrokeThickness;
                // Inset moves each side inward by the given amount. For example, a 100 by 40 rect
                // with StrokeThickness 4 becomes 92 by 32.
                rect.Inset(inset, inset);

                using var backgroundPaint = new Paint
                {
                    Color = extendedBoxView.Color.ToAndroid(),
                    AntiAlias = true
                };
                using (RectF rectF = new RectF(rect))
                {
                    canvas.DrawRoundRect(
                        rectF,
                        extendedBoxView.CustomCornerRadius,
                        extendedBoxView.CustomCornerRadius,
                        backgroundPaint);

                }
                // The same paint is reused for the outline. Stroke style draws only the outline,
                // and Android centres the stroke on the edge, with half its width inside and half
                // outside.
                backgroundPaint.Color = extendedBoxView.Stroke.ToAndroid();
                backgroundPaint.StrokeWidth = extendedBoxView.StrokeThickness;
                backgroundPaint.SetStyle(Paint.Style.Stroke);
                using (RectF rectF = new RectF(baseRect))
                {
                    canvas.DrawRoundRect(rectF,
                        extendedBoxView.CustomCornerRadius,
                        extendedBoxView.CustomCornerRadius,
                        backgroundPaint);
                }
            }
        }
    }
}
