/*
 * Each setting is a bindable property held in the BindableObject property store, so bindings,
 * styles and XAML setters all reach the renderer the same way.
 */
using Xamarin.Forms;

namespace DalbeTro.Common.CustomControls
{
    /// <summary>
    /// BoxView drawn by the platform renderer as a rounded rectangle filled with Color and
    /// outlined with Stroke, StrokeThickness wide.
    /// </summary>
    public class RoundedBoxView : BoxView
    {
        /// <summary>
        /// The property is declared as float with a default of 0f, and the getter casts the stored
        /// value back to float.
        /// </summary>
        public static readonly BindableProperty CustomCornerRadiusProperty =
            BindableProperty.Create(nameof(CustomCornerRadius), typeof(float), typeof(RoundedBoxView), 0f);

        public float CustomCornerRadius
        {
            get => (float) GetValue(CustomCornerRadiusProperty);
            set => SetValue(CustomCornerRadiusProperty, value);
        }

        /// <summary>
        /// The default is Transparent, so no outline is visible until a color is set.
        /// </summary>
        public static readonly BindableProperty StrokeProperty =
            BindableProperty.Create(nameof(Stroke), typeof(Color), typeof(RoundedBoxView), Color.Transparent);

        public Color Stroke
        {
            get => (Color) GetValue(StrokeProperty);
            set => SetValue(StrokeProperty, value);
        }

        /// <summary>
        /// The width is an int, so only whole numbers are possible, and it defaults to 0.
        /// </summary>
        public static readonly BindableProperty StrokeThicknessProperty =
            BindableProperty.Create(nameof(StrokeThickness), typeof(int), typeof(RoundedBoxView), 0);

        public int StrokeThickness
        {
            get => (int) GetValue(StrokeThicknessProperty);
            set => SetValue(StrokeThicknessProperty, value);
        }
    }
}
