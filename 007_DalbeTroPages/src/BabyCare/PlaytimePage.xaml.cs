using DalbeTro.Pages.Base;
using Xamarin.Forms.Xaml;

namespace DalbeTro.Pages.BabyCare
{
    /// <summary>
    /// Playtime: an add tab holding <see cref="InputPanels.PlaytimeInputPanel"/> and the history of past
    /// sessions, bound to the locator's PlaytimeViewModel.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PlaytimePage : ActivityMaintenancePage
    {
        public PlaytimePage()
        {
            InitializeComponent();

            // Called after InitializeComponent, once the XAML has set InputPanelType and
            // HistoryItemTemplate.
            PostInit();
        }
    }
}
