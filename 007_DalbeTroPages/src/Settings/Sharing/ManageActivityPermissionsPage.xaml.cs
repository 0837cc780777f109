/*
 * Code-behind for a cBasePage-derived page whose constructor only loads its XAML layout.
 */
using Xamarin.Forms;


using DalbeTro.Common;
using DalbeTro.Common.CustomControls.Base;


using Funq;

namespace DalbeTro.Pages.Settings.Sharing
{
    public partial class ManageActivityPermissionsPage : cBasePage
    {

        public ManageActivityPermissionsPage()
        {
            // Builds the controls declared in the page's XAML.
            InitializeComponent();
        }

    }

}
