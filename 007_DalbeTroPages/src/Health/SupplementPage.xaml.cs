using DalbeTro.Pages.Base;
using Xamarin.Forms.Xaml;

namespace DalbeTro.Pages.Health
{
    /// <summary>
    /// Logs supplements given: an add tab holding <see cref="InputPanels.SupplementInputPanel"/> and the history of past
    /// entries, bound to the locator's SupplementViewModel.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SupplementPage : ActivityMaintenancePage
    {
        public SupplementPage()
        {
            InitializeComponent();

            // Called after InitializeComponent, once the XAML has set InputPanelType and
            // HistoryItemTemplate.
            PostInit();
        }
    }
}
