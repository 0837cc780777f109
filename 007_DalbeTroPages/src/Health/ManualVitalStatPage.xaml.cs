using DalbeTro.Pages.Base;
using Xamarin.Forms.Xaml;

namespace DalbeTro.Pages.Health
{
    /// <summary>
    /// Logs vital stats (weight, length, head circumference): an add tab holding <see cref="InputPanels.ManualVitalStatInputPanel"/> and the history of past
    /// entries, bound to the locator's ManualVitalStatViewModel.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ManualVitalStatPage : ActivityMaintenancePage
    {
        public ManualVitalStatPage()
        {
            InitializeComponent();

            // Called after InitializeComponent, once the XAML has set InputPanelType and
            // HistoryItemTemplate.
            PostInit();
        }
    }
}
