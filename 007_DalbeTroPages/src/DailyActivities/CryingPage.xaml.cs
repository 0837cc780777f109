using DalbeTro.Pages.Base;
using Xamarin.Forms.Xaml;

namespace DalbeTro.Pages.DailyActivities
{
    /// <summary>
    /// Logs crying spells: an add tab holding <see cref="InputPanels.CryingInputPanel"/> and the history of past
    /// entries, bound to the locator's CryingViewModel.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CryingPage : ActivityMaintenancePage
    {
        public CryingPage()
        {
            InitializeComponent();

            // Called after InitializeComponent, once the XAML has set InputPanelType and
            // HistoryItemTemplate.
            PostInit();
        }
    }
}
