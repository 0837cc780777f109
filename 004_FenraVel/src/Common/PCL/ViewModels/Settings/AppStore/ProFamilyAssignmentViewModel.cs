/*
 * Lets the user choose which family a ProFamily purchase is linked to. PrepData must run first: it
 * loads the user's families that have a Children list and looks for a stored ProFamily purchase,
 * and if it finds one it preselects that purchase's family and records it as the current
 * assignment. AssignSelectedFamilyCommand then runs AssignSelectedFamily. That method checks the
 * network. It then validates and assigns a new purchase, or asks for confirmation and reassigns
 * the existing one. On success it navigates back and broadcasts RefreshAddOnStatusMessage. The
 * link button is enabled only while the selection differs from the recorded assignment.
 */
using GalaSoft.MvvmLight.Command;
using FenraVel.Common.PCL.ViewModels.Messages;
using FenraVel.Common.Services;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;
using FenraVel.Common.Helpers;
using FenraVel.Common.PCL.Common.Services;
using FenraVel.Common.PCL.Common.Services.Marketplace;
using FenraVel.Common.PCL.Contracts.Services.Stores;
using FenraVel.Contracts.Enums;
using FenraVel.Contracts.Services.Navigation;
using FenraVel.DataServiceClient;
using FenraVel.Models.Setting;
using FenraVel.Models.Setting.Marketplace;
using FenraVel.Resx;
using FenraVel.Resx.Settings.AppStore;
using FenraVel.Resx.Shared;
using FenraVel.ViewModels.Base;
using GalaSoft.MvvmLight.Messaging;

namespace FenraVel.Common.PCL.ViewModels.Settings.AppStore
{
    public class ProFamilyAssignmentViewModel : BrimebexViewModelBase
    {
        /// <summary>
        /// Family the stored purchase is already linked to, captured by PrepData; it stays null
        /// when no purchase exists or its family is not among Families.
        /// </summary>
        private Family _currentlySelectedFamily;

        public ProFamilyAssignmentViewModel(
            INavigationService navigationService,
            IPurchaseLevelManager purchaseLevelManager,
            IEntityStore<PurchaseDetail> localPurchaseStore)
            : base(navigationService)
        {
            _purchaseLevelManager = purchaseLevelManager;
            _localPurchaseStore = localPurchaseStore;
        }

        public bool IsDisplayingPage { get; set; }

        private readonly IPurchaseLevelManager _purchaseLevelManager;
        private readonly IEntityStore<PurchaseDetail> _localPurchaseStore;

        /// <summary>
        /// Set by PrepData when a stored ProFamily purchase is found; while it is null,
        /// AssignSelectedFamily takes the new-purchase path instead of the reassignment path.
        /// </summary>
        private PurchaseDetail _existingLocalPurchase;

        private ObservableCollection<Family> _families;
        public ObservableCollection<Family> Families
        {
            get
            {
                return _families;
            }
            set
            {
                if (value == _families)
                    return;

                _families = value;
                RaisePropertyChanged(() => Families);
            }
        }

        private Family _selectedFamily;
        public Family SelectedFamily
        {
            get
            {
                return _selectedFamily;
            }
            set
            {
                if (value == _selectedFamily)
                    return;

                _selectedFamily = value;
                RaisePropertyChanged(() => SelectedFamily);
                // The button state depends on SelectedFamily, so it is re-notified with every
                // selection change.
                RaisePropertyChanged(() => IsLinkFamilyButtonEnabled);
            }
        }

        public bool IsLinkFamilyButtonEnabled
        {
            get
            {
                // When both sides are null, as after PrepData finds no purchase and nothing is
                // picked yet, the button is disabled; picking any family enables it.
                return SelectedFamily != _currentlySelectedFamily;
            }
        }

        public RelayCommand AssignSelectedFamilyCommand
        {
            get
            {
                // Each read builds a new command wrapping AssignSelectedFamily.
                return new RelayCommand(async () => await AssignSelectedFamily());
            }
        }

        private async Task AssignSelectedFamily()
        {
            //Check for network available
            if (GlobalServices.DeviceInfoService.IsNetworkAvailable == false)
            {
                // Offline: the prompt is shown and the method returns before IsBusy is set, so
                // there is no busy flag to clear here.
                await GlobalServices.NotificationService.DisplayMessageWithPromptAsync(
                    Locale_ProFamilyAssignment.Notification_NoInternet_Caption,
                    Locale_ProFamilyAssignment.Notification_NoInternet_Message,
                    Locale_Shared.OkButtonLabel);

                return;
            }

            // Each failure or cancel branch below clears IsBusy before returning.
            IsBusy = true;

            var success = false;
            // The same device instance id is passed to whichever manager call runs.
            var instanceId = GlobalSettings.AppSettings.DeviceInfo.InstanceId;

            //This is a new purchase which still needs assignment
            if (_existingLocalPurchase == null)
            {
                //Call the orchestration service to update
                try
                {
                    success = await _purchaseLevelManager.ValidatePurchaseAndAssignFamily(AppPurchaseLevelEnum.ProFamily, SelectedFamily.FamilyId, instanceId);
                }
                catch (Exception e)
                {
                    // Any exception from the call is tracked, shown with its message as details,
                    // and ends the method without navigating.
                    GlobalServices.Analytics.TrackError(e, "method", "AssignSelectedFamily.ValidatePurchaseAndAssignFamily", true);
                    await ErrorNotificationService.DisplayErrorMessageWithPromptAsync(
                        Locale_Main.GenericErrorOccurred_NotificationCaption,
                        Locale_ProFamilyAssignment.LinkFamily_Error_GenericMessage,
                        "Details: " + e.Message);

                    IsBusy = false;
                    return;
                }
            }
            //This is a change in family assignment
            else
            {
                // The labels read "Name (child, child)", e.g. a family "Home" with children "K1"
                // and "K2" gives "Home (K1, K2)"; the old label is empty when no current
                // assignment was found.
                string oldFamilyChildren = _currentlySelectedFamily == null ? String.Empty : String.Join(", ", _currentlySelectedFamily.Children.Select(c => c.Name));
                string oldFamilyDisplayName = _currentlySelectedFamily == null ? String.Empty : String.Concat(_currentlySelectedFamily.Name, " (", oldFamilyChildren, ")");
                string newFamilyChildren = String.Join(", ", SelectedFamily.Children.Select(c => c.Name));
                string newFamilyDisplayName = String.Concat(SelectedFamily.Name, " (", newFamilyChildren, ")");

                string result = await GlobalServices.NotificationService.DisplayMessageWithPromptAsync(
                    Locale_ProFamilyAssignment.SwitchFamily_Prompt_Caption,
                    String.Format(Locale_ProFamilyAssignment.SwitchFamily_Prompt_Message, oldFamilyDisplayName, newFamilyDisplayName),
                    Locale_ProFamilyAssignment.SwitchFamily_Prompt_Yes_Button,
                    Locale_Shared.AppBar_Cancel);

                // The prompt returns the label of the button pressed, so anything other than the
                // Yes label, Cancel included, aborts with nothing changed.
                if (result != Locale_ProFamilyAssignment.SwitchFamily_Prompt_Yes_Button)
                {
                    IsBusy = false;
                    return;
                }

                //Call the orchestration service to update
                try
                {
                    // Reassignment passes the stored purchase record itself, not just the purchase
                    // level.
                    success = await _purchaseLevelManager.UpdatePurchaseFamilyAssignment(_existingLocalPurchase, SelectedFamily.FamilyId, instanceId);
                }
                catch (Exception e)
                {
                    GlobalServices.Analytics.TrackError(e, "method", "AssignSelectedFamily.UpdatePurchaseFamilyAssignment", true);
                    await ErrorNotificationService.DisplayErrorMessageWithPromptAsync(
                        Locale_Main.GenericErrorOccurred_NotificationCaption,
                        Locale_ProFamilyAssignment.LinkFamily_Error_GenericMessage,
                        "Details: " + e.Message);

                    IsBusy = false;
                    return;
                }
            }

            // Reached by a false result from either manager call; exceptions were already handled
            // above.
            if (success == false)
            {
                await ErrorNotificationService.DisplayErrorMessageWithPromptAsync(
                    Locale_Main.GenericErrorOccurred_NotificationCaption,
                    Locale_ProFamilyAssignment.LinkFamily_Error_GenericMessage,
                    "Unable to link and assign upgrade.");

                IsBusy = false;
                return;
            }

            await GlobalServices.NotificationService.DisplayMessageWithPromptAsync(
                    Locale_ProFamilyAssignment.Notification_LinkComplete_Caption,
                    Locale_ProFamilyAssignment.Notification_LinkComplete_Message,
                    Locale_Shared.OkButtonLabel);

            // Navigation back happens before the refresh message is broadcast.
            await _navigationService.GoBack();

            //Instead of waiting for the device to wake and refresh itself, force it to get it again by broadcasting a message
            Messenger.Default.Send<RefreshAddOnStatusMessage>(new RefreshAddOnStatusMessage(false));
        }

        public async Task PrepData()
        {
            // Cleared first so an assignment from an earlier visit does not carry over when no
            // purchase is found now.
            _currentlySelectedFamily = null;

            var user = GlobalSettings.AppSettings.UserAccount;
            // Families with a null Children list are left out, which also keeps the
            // Children.Select calls in AssignSelectedFamily from reading a null list.
            Families = user.Families.Where(c => c.Children != null).ToObservableCollection();

            //Grab the local pro family key
            var localPurchases = (await _localPurchaseStore.LoadAsync(p => p != null && (p.AppPurchaseLevel == AppPurchaseLevelEnum.ProFamily))).ToEnumerable().ToList();
            //Search for a family assignment if there is one and select it
            if (localPurchases.Count > 0)
            {
                // When several ProFamily purchases are stored, only the first is used.
                _existingLocalPurchase = localPurchases[0];
                // FamilyId is cast to Guid? to compare with the purchase's FamilyId; if no family
                // matches, SelectedFamily becomes null.
                SelectedFamily = Families.FirstOrDefault(f => (Guid?)f.FamilyId == _existingLocalPurchase.FamilyId);
                // Recording the preselected family as current makes the link button start disabled
                // until the user picks another one.
                _currentlySelectedFamily = SelectedFamily;
            }

            // Raised explicitly because SelectedFamily's setter returns without notifying when the
            // value is unchanged (e.g. null to null), and _currentlySelectedFamily changes with no
            // notification of its own.
            RaisePropertyChanged(() => IsLinkFamilyButtonEnabled);
        }
    }
}
