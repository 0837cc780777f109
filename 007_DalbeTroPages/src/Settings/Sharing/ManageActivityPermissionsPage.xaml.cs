using Xamarin.Forms;

using FenraVel.Common.DTOs;

using DalbeTro.Common;
using DalbeTro.Common.CustomControls.Base;

using DalbeTro.Database.Interfaces;
using DalbeTro.Helpers.Interfaces;
using DalbeTro.Helpers.Services;
using DalbeTro.Models.Interfaces;

using Funq;

namespace DalbeTro.Pages.Settings.Sharing
{
    public partial class ManageActivityPermissionsPage : cBasePage
    {

        public ManageActivityPermissionsPage()
        {
            // Loads the XAML list, whose items bind to ChildActivityPermissions on the page's
            // BindingContext.
            InitializeComponent();
        }

    }

}
