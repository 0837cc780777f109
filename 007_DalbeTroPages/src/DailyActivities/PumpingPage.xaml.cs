using DalbeTro.Pages.Base;
using Xamarin.Forms.Xaml;

namespace DalbeTro.Pages.DailyActivities
{
    /// <summary>
    /// Logs pumping sessions: an add tab holding <see cref="InputPanels.PumpingInputPanel"/> and the history of past
    /// entries, bound to the locator's PumpingViewModel.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PumpingPage : ActivityMaintenancePage
    {
        public PumpingPage()
        {
            InitializeComponent();

            // Called after InitializeComponent, once the XAML has set InputPanelType and
            // HistoryItemTemplate.
            PostInit();
        }
    }
}
