using DalbeTro.Common.CustomControls.Base;
using Xamarin.Forms.Xaml;

namespace DalbeTro.Pages.Settings.StartUp
{
    /// <summary>
    /// Sets up the demo: the demo baby's name, gender and birth date and the measurement scale,
    /// then ConfigureDemoCommand of the locator's ConfigureDemoViewModel fills the demo stores and
    /// moves on to choosing favourites.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ConfigureDemoPage : cBasePage
    {
        public ConfigureDemoPage()
        {
            InitializeComponent();
        }
    }
}
