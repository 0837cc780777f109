/*
 * A settings row view built on BaseSettingRowView that exposes Text and DetailHtmlText as bindable
 * strings so XAML can bind them, with its layout loaded from compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DalbeTro.Pages.Settings.Common
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SettingRowNavigation : BaseSettingRowView
    {
        /// <summary>
        /// Both properties default to null and bind one way, so source changes reach this view but
        /// values set here are not pushed back.
        /// </summary>
        public static readonly BindableProperty TextProperty = BindableProperty.Create("Text", typeof(string), typeof(SettingRowNavigation), null, BindingMode.OneWay);
        public static readonly BindableProperty DetailHtmlTextProperty = BindableProperty.Create("DetailHtmlText", typeof(string), typeof(SettingRowNavigation), null, BindingMode.OneWay);

        public string Text
        {
            get
            {
                return (string)GetValue(TextProperty);
            }
            set
            {
                SetValue(TextProperty, value);
            }
        }

        /// <summary>
        /// The string is stored and returned unchanged; this class does not parse the HTML.
        /// </summary>
        public string DetailHtmlText
        {
            get
            {
                return (string)GetValue(DetailHtmlTextProperty);
            }
            set
            {
                SetValue(DetailHtmlTextProperty, value);
            }
        }

        public SettingRowNavigation()
        {
            // Builds the visual tree from the matching XAML.
            InitializeComponent();
        }
    }
}
