using DalbeTro.Pages.Base;
using Xamarin.Forms.Xaml;

namespace DalbeTro.Pages.Health
{
    /// <summary>
    /// Logs illnesses: an add tab holding <see cref="InputPanels.IllnessInputPanel"/> and the history of past
    /// entries, bound to the locator's IllnessViewModel.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class IllnessPage : ActivityMaintenancePage
    {
        public IllnessPage()
        {
            InitializeComponent();

            // Called after InitializeComponent, once the XAML has set InputPanelType and
            // HistoryItemTemplate.
            PostInit();
        }
    }
}
