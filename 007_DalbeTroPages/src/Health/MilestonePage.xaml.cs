using DalbeTro.Pages.Base;
using Xamarin.Forms.Xaml;

namespace DalbeTro.Pages.Health
{
    /// <summary>
    /// Logs milestones: an add tab holding <see cref="InputPanels.MilestoneInputPanel"/> and the history of past
    /// entries, bound to the locator's MilestoneViewModel.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MilestonePage : ActivityMaintenancePage
    {
        public MilestonePage()
        {
            InitializeComponent();

            // Called after InitializeComponent, once the XAML has set InputPanelType and
            // HistoryItemTemplate.
            PostInit();
        }
    }
}
