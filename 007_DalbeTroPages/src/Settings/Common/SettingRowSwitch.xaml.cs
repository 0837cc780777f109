/*
 * Settings row control that exposes bindable text, HTML detail text and an on/off flag. The flag
 * binds two-way by default, so a change made inside the row reaches the bound source. A tap
 * command created on demand inverts the flag.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DalbeTro.Pages.Settings.Common
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SettingRowSwitch : BaseSettingRowView
    {
        public static readonly BindableProperty TextProperty =
           BindableProperty.Create(nameof(Text), typeof(string), typeof(SettingRowSwitch), null);

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        public static readonly BindableProperty DetailHtmlTextProperty =
           BindableProperty.Create(nameof(DetailHtmlText), typeof(string), typeof(SettingRowSwitch), null);

        public string DetailHtmlText
        {
            get => (string)GetValue(DetailHtmlTextProperty);
            set => SetValue(DetailHtmlTextProperty, value);
        }

        /// <summary>
        /// Defaults to false, and binds two-way unless a binding asks for another mode.
        /// </summary>
        public static readonly BindableProperty IsToggledProperty =
                   BindableProperty.Create(nameof(IsToggled), typeof(bool), typeof(SettingRowSwitch), false, BindingMode.TwoWay);
        public bool IsToggled
        {
            get => (bool)GetValue(IsToggledProperty);
            set => SetValue(IsToggledProperty, value);
        }

        public SettingRowSwitch()
        {
            InitializeComponent();
        }

        private Command _tapCommand;
        /// <summary>
        /// Built on first read and cached, so every read returns the same command instance.
        /// </summary>
        public Command TapCommand => _tapCommand ?? (_tapCommand = new Command(() =>
        {
            // Setting the property goes through SetValue, so bindings observe the flipped value.
            IsToggled = !IsToggled;
        }));
    }
}
