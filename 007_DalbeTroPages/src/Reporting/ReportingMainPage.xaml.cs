using DalbeTro.Common.CustomControls.Base;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using MenuItem = FenraVel.Models.Setting.MenuItem;

namespace DalbeTro.Pages.Reporting
{
    /// <summary>
    /// The charts and reports hub: lists the section's menu items from the locator's ReportingMainViewModel; a tap runs the
    /// item as the main page's favourites do (its action, then its page).
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReportingMainPage : cBasePage
    {
        public ReportingMainPage()
        {
            InitializeComponent();
        }

        void OnMenuItemTapped(object sender, ItemTappedEventArgs e)
        {
            // The row's highlight is dropped, so tapping the same item again opens it again.
            MenuItemsList.SelectedItem = null;

            if (e.Item is MenuItem menuItem)
            {
                App.Locator.ExecuteMenuItem.Execute(menuItem);
            }
        }
    }
}
