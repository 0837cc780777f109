using DalbeTro.Pages.Base;
using Xamarin.Forms.Xaml;

namespace DalbeTro.Pages.Health
{
    /// <summary>
    /// Logs the medicines kept in the family's cabinet: an add tab holding <see cref="InputPanels.MedicineCabinetInputPanel"/> and the history of past
    /// entries, bound to the locator's MedicineCabinetViewModel.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MedicineCabinetPage : ActivityMaintenancePage
    {
        public MedicineCabinetPage()
        {
            InitializeComponent();

            // Called after InitializeComponent, once the XAML has set InputPanelType and
            // HistoryItemTemplate.
            PostInit();
        }
    }
}
