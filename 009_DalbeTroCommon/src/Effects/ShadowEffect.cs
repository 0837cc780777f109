/*
 * The shadow's settings are attached properties stored on the element itself, while a ShadowEffect
 * instance holds no values and only names the platform effect to load. Setting these properties
 * draws nothing on its own; the effect must also be in the element's Effects collection for the
 * platform code to run. Every Get and Set pair reads or writes one property on the given
 * BindableObject and casts it back to the declared type.
 */
using Xamarin.Forms;

namespace DalbeTro.Common.Effects
{
    /// <summary>
    /// Shadow drawn by the platform effect registered as "DalbeTro.ShadowEffect". The shadow's
    /// shape is set through the attached properties on the element the effect is added to. A
    /// negative Radius or Opacity means unset, and the platform uses its default.
    /// </summary>
    public class ShadowEffect : RoutingEffect
    {
        /// <summary>
        /// The id is the resolution group name, a dot, then nameof(ShadowEffect). RoutingEffect
        /// looks up the platform effect exported under exactly this id, so renaming the class also
        /// changes the id it resolves.
        /// </summary>
        public ShadowEffect() : base($"{Constants.EffectResolutionGroupName}.{nameof(ShadowEffect)}")
        {
        }

        /// <summary>
        /// The name passed to CreateAttached matches the GetRadius and SetRadius pair, which is how
        /// XAML finds the accessors for ShadowEffect.Radius. Every property below follows the same
        /// pattern.
        /// </summary>
        public static readonly BindableProperty RadiusProperty =
            BindableProperty.CreateAttached("Radius", typeof(double), typeof(ShadowEffect), -1d);

        public static double GetRadius(BindableObject view) => (double) view.GetValue(RadiusProperty);

        public static void SetRadius(BindableObject view, double value) => view.SetValue(RadiusProperty, value);

        /// <summary>
        /// Spread, OffsetX, OffsetY and Blur default to 0, unlike Radius and Opacity, which default
        /// to -1.
        /// </summary>
        public static readonly BindableProperty SpreadProperty =
            BindableProperty.CreateAttached("Spread", typeof(double), typeof(ShadowEffect), 0d);

        public static double GetSpread(BindableObject view) => (double) view.GetValue(SpreadProperty);

        public static void SetSpread(BindableObject view, double value) => view.SetValue(SpreadProperty, value);

        /// <summary>
        /// The default is Color.Default rather than a concrete color.
        /// </summary>
        public static readonly BindableProperty ColorProperty =
            BindableProperty.CreateAttached("Color", typeof(Color), typeof(ShadowEffect), Color.Default);

        public static Color GetColor(BindableObject view) => (Color) view.GetValue(ColorProperty);

        public static void SetColor(BindableObject view, Color value) => view.SetValue(ColorProperty, value);

        public static readonly BindableProperty OffsetXProperty =
            BindableProperty.CreateAttached("OffsetX", typeof(double), typeof(ShadowEffect), 0d);

        public static double GetOffsetX(BindableObject view) => (double) view.GetValue(OffsetXProperty);

        public static void SetOffsetX(BindableObject view, double value) => view.SetValue(OffsetXProperty, value);

        public static readonly BindableProperty OffsetYProperty =
            BindableProperty.CreateAttached("OffsetY", typeof(double), typeof(ShadowEffect), 0d);

        public static double GetOffsetY(BindableObject view) => (double) view.GetValue(OffsetYProperty);

        public static void SetOffsetY(BindableObject view, double value) => view.SetValue(OffsetYProperty, value);

        /// <summary>
        /// Elevation is an enum-typed property and reads as ShadowElevation.Level1 when nothing is
        /// set.
        /// </summary>
        public static readonly BindableProperty ElevationProperty =
            BindableProperty.CreateAttached("Elevation", typeof(ShadowElevation), typeof(ShadowEffect), ShadowElevation.Level1);

        public static ShadowElevation GetElevation(BindableObject view) => (ShadowElevation) view.GetValue(ElevationProperty);

        public static void SetElevation(BindableObject view, ShadowElevation value) => view.SetValue(ElevationProperty, value);

        public static readonly BindableProperty BlurProperty =
            BindableProperty.CreateAttached("Blur", typeof(double), typeof(ShadowEffect), 0d);

        public static double GetBlur(BindableObject view) => (double) view.GetValue(BlurProperty);

        public static void SetBlur(BindableObject view, double value) => view.SetValue(BlurProperty, value);

        /// <summary>
        /// Opacity shares the -1 default with Radius.
        /// </summary>
        public static readonly BindableProperty OpacityProperty =
            BindableProperty.CreateAttached("Opacity", typeof(double), typeof(ShadowEffect), -1d);

        public static double GetOpacity(BindableObject view) => (double) view.GetValue(OpacityProperty);

        public static void SetOpacity(BindableObject view, double value) => view.SetValue(OpacityProperty, value);
    }
}
