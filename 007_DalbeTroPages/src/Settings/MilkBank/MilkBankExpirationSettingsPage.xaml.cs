/*
 * Xamarin.Forms page deriving from cBasePage, with its layout defined in XAML compiled at build
 * time.
 */
using DalbeTro.Common.CustomControls.Base;
using Xamarin.Forms.Xaml;

namespace DalbeTro.Pages.Settings.MilkBank
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MilkBankExpirationSettingsPage : cBasePage
	{
        public MilkBankExpirationSettingsPage()
        {
            // Builds the XAML-defined content; named elements are null until this runs.
            InitializeComponent();
        }
    }
}
