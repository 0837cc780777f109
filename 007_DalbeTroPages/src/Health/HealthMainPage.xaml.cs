using DalbeTro.Common.CustomControls.Base;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using MenuItem = FenraVel.Models.Setting.MenuItem;

namespace DalbeTro.Pages.Health
{
    /// <summary>
    /// The health hub: lists the section's menu items from the locator's HealthMainViewModel; a tap runs the
    /// item as the main page's favourites do (its action, then its page).
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HealthMainPage : cBasePage
    {
        public HealthMainPage()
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
