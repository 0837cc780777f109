using DalbeTro.Common.CustomControls.Base;
using Xamarin.Forms.Xaml;

namespace DalbeTro.Pages.Settings.StartUp
{
    /// <summary>
    /// Shown when a signed-in user has no family yet: create a family, or join one they were
    /// invited to, through the locator's CreateOrJoinFamilyViewModel.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CreateOrJoinFamilyPage : cBasePage
    {
        public CreateOrJoinFamilyPage()
        {
            InitializeComponent();
        }
    }
}
