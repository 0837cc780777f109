/*
 * Code-behind for a XAML-compiled Xamarin.Forms page deriving from cBasePage, adding no logic of
 * its own.
 */
using DalbeTro.Common.CustomControls.Base;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DalbeTro.Pages.Settings.MilkBank
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MilkBankGoalSettingsPage : cBasePage
    {
        public MilkBankGoalSettingsPage()
        {
            // Builds the controls declared in the XAML; without this call the page shows nothing.
            InitializeComponent();
        }
    }
}
