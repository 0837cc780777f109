/*
 * Code-behind for a XAML-compiled page derived from cBasePage, adding nothing beyond loading its
 * markup.
 */
using DalbeTro.Common.CustomControls.Base;
using DalbeTro.Common.Resources.Converters.Enums;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DalbeTro.Pages.Settings.Main
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TimeCalculationSettingsPage : cBasePage
    {
        public TimeCalculationSettingsPage()
        {
            // Builds the controls declared in XAML; named elements stay null until this call runs.
            InitializeComponent();
        }
    }
}
