using DalbeTro.Pages.Base;
using Xamarin.Forms.Xaml;

namespace DalbeTro.Pages.DailyActivities
{
    /// <summary>
    /// Logs diaper changes: an add tab holding <see cref="InputPanels.DiaperChangeInputPanel"/> and the history of past
    /// entries, bound to the locator's DiaperChangeViewModel.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DiaperChangePage : ActivityMaintenancePage
    {
        public DiaperChangePage()
        {
            InitializeComponent();

            // Called after InitializeComponent, once the XAML has set InputPanelType and
            // HistoryItemTemplate.
            PostInit();
        }
    }
}
