using DalbeTro.Pages.Base;
using Xamarin.Forms.Xaml;

namespace DalbeTro.Pages.Health
{
    /// <summary>
    /// Logs doctor visits: an add tab holding <see cref="InputPanels.DoctorVisitInputPanel"/> and the history of past
    /// entries, bound to the locator's DoctorVisitViewModel.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DoctorVisitPage : ActivityMaintenancePage
    {
        public DoctorVisitPage()
        {
            InitializeComponent();

            // Called after InitializeComponent, once the XAML has set InputPanelType and
            // HistoryItemTemplate.
            PostInit();
        }
    }
}
