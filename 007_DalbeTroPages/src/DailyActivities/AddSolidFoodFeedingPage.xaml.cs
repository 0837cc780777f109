using DalbeTro.Pages.Base;
using Xamarin.Forms.Xaml;

namespace DalbeTro.Pages.DailyActivities
{
    /// <summary>
    /// Logs solid food feedings: an add tab holding <see cref="InputPanels.SolidFoodFeedingInputPanel"/> and the history of past
    /// entries, bound to the locator's SolidFoodFeedingViewModel.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddSolidFoodFeedingPage : ActivityMaintenancePage
    {
        public AddSolidFoodFeedingPage()
        {
            InitializeComponent();

            // Called after InitializeComponent, once the XAML has set InputPanelType and
            // HistoryItemTemplate.
            PostInit();
        }
    }
}
