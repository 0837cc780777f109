using DalbeTro.Pages.Base;
using Xamarin.Forms.Xaml;

namespace DalbeTro.Pages.Health
{
    /// <summary>
    /// Logs allergies: an add tab holding <see cref="InputPanels.AllergyInputPanel"/> and the history of past
    /// entries, bound to the locator's AllergyViewModel.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AllergyPage : ActivityMaintenancePage
    {
        public AllergyPage()
        {
            InitializeComponent();

            // Called after InitializeComponent, once the XAML has set InputPanelType and
            // HistoryItemTemplate.
            PostInit();
        }
    }
}
