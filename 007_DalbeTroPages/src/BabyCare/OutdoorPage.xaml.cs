using DalbeTro.Pages.Base;
using Xamarin.Forms.Xaml;

namespace DalbeTro.Pages.BabyCare
{
    /// <summary>
    /// Time outdoors: an add tab holding <see cref="InputPanels.OutdoorInputPanel"/> and the history of past
    /// sessions, bound to the locator's OutdoorViewModel.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OutdoorPage : ActivityMaintenancePage
    {
        public OutdoorPage()
        {
            InitializeComponent();

            // Called after InitializeComponent, once the XAML has set InputPanelType and
            // HistoryItemTemplate.
            PostInit();
        }
    }
}
