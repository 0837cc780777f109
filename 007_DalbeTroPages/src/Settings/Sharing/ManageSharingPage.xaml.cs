/*
 * Shows sharing settings as tabs, opening on the member tab when the user does not own the family.
 * A background check may add a ProFamily assignment tab after construction. While the page is
 * visible it refreshes the view model's lists on appearing and again whenever family child data
 * arrives from the server.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using GalaSoft.MvvmLight.Messaging;
using FenraVel.Common.PCL.ViewModels.Messages;
using FenraVel.Common.PCL.ViewModels.Settings.AppStore;
using FenraVel.Common.PCL.ViewModels.Settings.Sharing;
using FenraVel.Common.Services;
using FenraVel.Contracts.Enums;
using FenraVel.Models.Setting;
using DalbeTro.Common.CustomControls.Base;
using DalbeTro.Pages.Settings.AppStore;
using DalbeTro.Pages.Settings.Sharing.PanelParts;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DalbeTro.Pages.Settings.Sharing
{
    [XamlCompilation (XamlCompilationOptions.Compile)]
    public partial class ManageSharingPage : cTabbedPage
    {
        private ManageSharingViewModel _viewModel;
        public ManageSharingPage ()
		{
			InitializeComponent ();
            Xamarin.Forms.NavigationPage.SetBackButtonTitle(this, "");
            _viewModel = this.BindingContext as ManageSharingViewModel;

            if(!_viewModel.IsOwnerOfFamily)
            {
                CurrentPage = MemberOfFamilyTab;
            }
            
            // Runs off the UI thread so the purchase lookup does not block construction, which
            // means the extra tab can appear after the page is already shown.
            Task.Run(async () =>
            {
                var AppSettings = GlobalSettings.AppSettings;
                var user = AppSettings.UserAccount;

                if (await GlobalServices.PurchaseLevelManager.HasUserPurchased(AppPurchaseLevelEnum.ProFamily, user.UserId))
                {
                    // Counts families that have at least one child who is not inactive: two such
                    // families give 2 and add the tab, while one gives 1 and adds nothing.
                    if (user.Families.Count(f => f.Children != null && f.Children.Any(c => !c.IsInactive)) > 1)
                    {
                        // Children belongs to the UI, so the tab is added back on the main thread.
                        Device.BeginInvokeOnMainThread(async () =>
                        {
                            await AddProFamilyTab();
                        });
                    }
                }
            });
        }

        async Task AddProFamilyTab()
        {
            App.Locator.ProFamilyAssignmentViewModel = null;// As it has the current child as a property, assigning to Null forces a recreate which is what we want now if we are adding the shares.

            await App.Locator.ProFamilyAssignmentViewModel.PrepData();

            var proFamilyTab = new ProFamilyAssignmentSharingPage();

            // The font icon is set only on iOS, so other platforms get the tab without it.
            if (Device.RuntimePlatform == Device.iOS)
            {
                proFamilyTab.IconImageSource = new FontImageSource { FontFamily = Application.Current.Resources["FontAwesomeSolid"] as OnPlatform<string>, Glyph = "\uf0c1" };
            }
            Children.Add(proFamilyTab);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            _viewModel.RefreshLists();

            // Paired with the unregister in OnDisappearing, so messages refresh the lists only
            // while the page is shown.
            RegisterMessages();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            UnRegisterMessages();
        }

        public void SetCurrentTabToMemberOfFamily()
        {
            CurrentPage = MemberOfFamilyTab;

        }

        private void RegisterMessages()
        {
            Messenger.Default.Register<FamilyChildDataReceivedFromServerMessage>(this, (message) =>
            {
                _viewModel.RefreshLists();
            });
        }

        private void UnRegisterMessages()
        {
            // Removes every message registration this page holds, not just the one made in
            // RegisterMessages.
            Messenger.Default.Unregister(this);
        }
    }
}
