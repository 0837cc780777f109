using DalbeTro.Pages.Base;
using Xamarin.Forms.Xaml;

namespace DalbeTro.Pages.BabyCare
{
    /// <summary>
    /// Oral care: an add tab holding <see cref="InputPanels.OralCareInputPanel"/> and the history of past
    /// sessions, bound to the locator's OralCareViewModel.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OralCarePage : ActivityMaintenancePage
    {
        public OralCarePage()
        {
            InitializeComponent();

            // Called after InitializeComponent, once the XAML has set InputPanelType and
            // HistoryItemTemplate.
            PostInit();
        }
    }
}
