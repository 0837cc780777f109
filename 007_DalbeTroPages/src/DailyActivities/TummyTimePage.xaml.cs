using DalbeTro.Pages.Base;
using Xamarin.Forms.Xaml;

namespace DalbeTro.Pages.DailyActivities
{
    /// <summary>
    /// Logs tummy time sessions: an add tab holding <see cref="InputPanels.TummyTimeInputPanel"/> and the history of past
    /// entries, bound to the locator's TummyTimeViewModel.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TummyTimePage : ActivityMaintenancePage
    {
        public TummyTimePage()
        {
            InitializeComponent();

            // Called after InitializeComponent, once the XAML has set InputPanelType and
            // HistoryItemTemplate.
            PostInit();
        }
    }
}
