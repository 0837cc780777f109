using DalbeTro.Pages.Base;
using Xamarin.Forms.Xaml;

namespace DalbeTro.Pages.DailyActivities
{
    /// <summary>
    /// Logs sleep sessions: an add tab holding <see cref="InputPanels.SleepingInputPanel"/> and the history of past
    /// entries, bound to the locator's SleepingViewModel.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SleepingPage : ActivityMaintenancePage
    {
        public SleepingPage()
        {
            InitializeComponent();

            // Called after InitializeComponent, once the XAML has set InputPanelType and
            // HistoryItemTemplate.
            PostInit();
        }
    }
}
