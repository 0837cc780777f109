/*
 * A grid panel whose bound command opens the activity-permissions page on the navigation stack,
 * passing along the panel's own binding context so that page works on the same view model.
 */
using FenraVel.Common.PCL.Models.Enums.Setting.Sharing;
using FenraVel.Common.PCL.ViewModels.Settings.Sharing;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using GalaSoft.MvvmLight.Command;

namespace DalbeTro.Pages.Settings.Sharing.PanelParts
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ChildShareAccessPanel : Grid
    {
		private RelayCommand _manageChildActivityPermissionsCommand;

		public ChildShareAccessPanel ()
		{
			InitializeComponent ();
		}
		
		public RelayCommand ManageChildActivityPermissionsCommand 
		{ 
            get
            {
                // The command is built on first read and cached, so every binding receives the
                // same instance.
                return _manageChildActivityPermissionsCommand ?? (_manageChildActivityPermissionsCommand =
                         new RelayCommand(() => ManageChildActivityPermissions()));
            }
        }

        private void ManageChildActivityPermissions() {
            // The push is not awaited, so the method returns before navigation completes.
            Navigation.PushAsync(new ManageActivityPermissionsPage()
            {
                BindingContext = BindingContext
            });
        }
    }
}
