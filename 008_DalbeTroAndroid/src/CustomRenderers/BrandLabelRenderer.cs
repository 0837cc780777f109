/*
 * Draws Xamarin.Forms labels in a font loaded from the app's assets, on top of the AppCompat fast
 * label renderer. The typeface is created once, kept in a static field, and assigned when a label
 * is attached or its font attributes change.
 */
using Android.Content;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xamarin.Forms.Platform.Android.FastRenderers;
using LabelRenderer = Xamarin.Forms.Platform.Android.LabelRenderer;

namespace DalbeTro.Android.CustomRenderers
{
    public class BrandLabelRenderer : LabelAppCompatRenderer
    {
        public BrandLabelRenderer(Context context)
            : base(context)

        {
        }

        /// <summary>
        /// Shared by every renderer instance, so after the first successful load the font file is
        /// not read again.
        /// </summary>
        static global::Android.Graphics.Typeface _typeFace;
        global::Android.Graphics.Typeface TypeFace
        {
            get
            {
                // With no element or context there are no assets to read from, so null is returned
                // and nothing is cached.
                if (Element == null || Context == null)
                {
                    return null;
                }

                if (_typeFace != null)
                {
                    return _typeFace;
                }

                return _typeFace = global::Android.Graphics.Typeface.CreateFromAsset(Context.Assets, "Fonts/segoepr.ttf");
            }
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Label> e)
        {
            base.OnElementChanged(e);

            Control.Typeface = TypeFace;
        }

        protected override void OnElementPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);

            // The base renderer sets its own typeface for font-attribute changes, so the brand
            // font is assigned again after it.
            if (e.PropertyName == Label.FontAttributesProperty.PropertyName)
            {
                Control.Typeface = TypeFace;
            }
        }
    }
}
