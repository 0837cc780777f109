using DalbeTro.Pages.Base;
using Xamarin.Forms.Xaml;

namespace DalbeTro.Pages.Health
{
    /// <summary>
    /// Logs vaccines given: an add tab holding <see cref="InputPanels.ManualVaccineInputPanel"/> and the history of past
    /// entries, bound to the locator's ManualVaccineViewModel.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ManualVaccinePage : ActivityMaintenancePage
    {
        public ManualVaccinePage()
        {
            InitializeComponent();

            // Called after InitializeComponent, once the XAML has set InputPanelType and
            // HistoryItemTemplate.
            PostInit();
        }
    }
}
