using DalbeTro.Pages.Base;
using Xamarin.Forms.Xaml;

namespace DalbeTro.Pages.BabyCare
{
    /// <summary>
    /// Reading: an add tab holding <see cref="InputPanels.ReadingInputPanel"/> and the history of past
    /// sessions, bound to the locator's ReadingViewModel.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReadingPage : ActivityMaintenancePage
    {
        public ReadingPage()
        {
            InitializeComponent();

            // Called after InitializeComponent, once the XAML has set InputPanelType and
            // HistoryItemTemplate.
            PostInit();
        }
    }
}
