using DalbeTro.Pages.Base;
using Xamarin.Forms.Xaml;

namespace DalbeTro.Pages.DailyActivities
{
    /// <summary>
    /// Logs bottle feedings: an add tab holding <see cref="InputPanels.BottleFeedingInputPanel"/> and the history of past
    /// entries, bound to the locator's BottleFeedingViewModel.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddBottleFeedingPage : ActivityMaintenancePage
    {
        public AddBottleFeedingPage()
        {
            InitializeComponent();

            // Called after InitializeComponent, once the XAML has set InputPanelType and
            // HistoryItemTemplate.
            PostInit();
        }
    }
}
