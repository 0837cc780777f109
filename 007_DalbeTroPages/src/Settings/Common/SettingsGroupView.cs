using Xamarin.Forms;

namespace DalbeTro.Pages.Settings.Common
{
    /// <summary>
    /// A group of settings rows under a header; SettingsGroupViewTemplate draws it.
    /// </summary>
    public class SettingsGroupView : ContentView
    {
        public static readonly BindableProperty HeaderTextProperty = BindableProperty.Create(nameof(HeaderText), typeof(string), typeof(SettingsGroupView));

        public string HeaderText
        {
            get => (string)GetValue(HeaderTextProperty);
            set => SetValue(HeaderTextProperty, value);
        }
    }
}
