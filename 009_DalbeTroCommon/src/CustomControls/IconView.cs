using Xamarin.Forms;

namespace DalbeTro.Common.CustomControls
{
    /// <summary>
    /// Shows a bundled single-colour icon, named by Source, tinted with Foreground; the platform
    /// renderer loads and tints the image. HeightOverride and WidthOverride, when set, become the
    /// requested size.
    /// </summary>
    public class IconView : View
    {
        public static readonly BindableProperty SourceProperty =
            BindableProperty.Create(nameof(Source), typeof(string), typeof(IconView), default(string));

        public string Source
        {
            get => (string) GetValue(SourceProperty);
            set => SetValue(SourceProperty, value);
        }

        public static readonly BindableProperty ForegroundProperty =
            BindableProperty.Create(nameof(Foreground), typeof(Color), typeof(IconView), Color.Default);

        public Color Foreground
        {
            get => (Color) GetValue(ForegroundProperty);
            set => SetValue(ForegroundProperty, value);
        }

        public static readonly BindableProperty MappingNameProperty =
            BindableProperty.Create(nameof(MappingName), typeof(string), typeof(IconView), default(string));

        /// <summary>
        /// The name the icon is known by in the view that shows it.
        /// </summary>
        public string MappingName
        {
            get => (string) GetValue(MappingNameProperty);
            set => SetValue(MappingNameProperty, value);
        }

        public static readonly BindableProperty HeightOverrideProperty =
            BindableProperty.Create(nameof(HeightOverride), typeof(double), typeof(IconView), -1d,
                propertyChanged: (b, o, n) => ((IconView) b).HeightRequest = (double) n);

        public double HeightOverride
        {
            get => (double) GetValue(HeightOverrideProperty);
            set => SetValue(HeightOverrideProperty, value);
        }

        public static readonly BindableProperty WidthOverrideProperty =
            BindableProperty.Create(nameof(WidthOverride), typeof(double), typeof(IconView), -1d,
                propertyChanged: (b, o, n) => ((IconView) b).WidthRequest = (double) n);

        public double WidthOverride
        {
            get => (double) GetValue(WidthOverrideProperty);
            set => SetValue(WidthOverrideProperty, value);
        }
    }
}
