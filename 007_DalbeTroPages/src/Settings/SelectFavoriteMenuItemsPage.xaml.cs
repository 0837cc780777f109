/*
 * Code-behind for the favourite menu items settings page; the constructor only loads its XAML
 * layout.
 */
using DalbeTro.Common.CustomControls.Base;

namespace DalbeTro.Pages.Settings
{
    public partial class SelectFavoriteMenuItemsPage : cBasePage
    {
        public SelectFavoriteMenuItemsPage()
        {
            InitializeComponent();
        }
    }
}
