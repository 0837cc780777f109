using System;
using FenraVel.Models.Setting;
using FenraVel.Contracts.Services.Navigation;
using FenraVel.ViewModels.Base;
using FenraVel.ViewModels;
using FenraVel.Common.Helpers;
using FenraVel.Common.PCL.Models.Setting.Sharing;
using System.Collections.ObjectModel;
using GalaSoft.MvvmLight.Command;
using FenraVel.Common.Services;
using System.Linq;
using FenraVel.Common.PCL.Models.Enums.Setting.Sharing;
using FenraVel.Common.PCL.Common.Helpers;

namespace FenraVel.Common.PCL.ViewModels.Settings.Sharing
{
    /// <summary>
    /// This page shows a list of pending shares and active shares that a parent
    /// has with other famililies or caregivers.
    /// </summary>
    public class ManageSharingViewModel: BrimebexViewModelBase
    {
        /// <summary>
        /// Only used to reset the child screen models before navigating, so each target page is
        /// built fresh.
        /// </summary>
        private ViewModelLocator _locator;

        /// <summary>
        /// Captured once at construction; the refresh methods read share lists from this instance,
        /// not from GlobalSettings again.
        /// </summary>
        private ApplicationSettings _appSettings;

        private RangeObservableCollection<FamilyShare> _pendingShareInvites;
        
        private RangeObservableCollection<FamilyShare> _activeShares;

        public ManageSharingViewModel(INavigationService navigationService, ViewModelLocator locator) : base(navigationService)
        {
            _locator = locator;

            _appSettings = GlobalSettings.AppSettings;
        }

        #region UI Data

        /// <summary>
        /// True only when the user owns a family; the owner may also be a member of other families,
        /// which this does not cover.
        /// </summary>
        public bool IsOwnerOfFamily
        {
            get
            {
                return GlobalSettings.AppSettings.OwnerOfFamily != null;
            }
        }

        /// <summary>
        /// This is a list of all pending invites sent to caregivers watch
        /// has not yet accepted the invite.
        /// </summary>
        public RangeObservableCollection<FamilyShare> PendingShareInvites
        {
            get
            {
                // The first read of the list fills it from the stored share settings, so binding
                // alone is enough to populate the page.
                if (_pendingShareInvites == null)
                {
                    _pendingShareInvites = new RangeObservableCollection<FamilyShare>();
                    RefreshPendingInvites();
                 
                }
                return _pendingShareInvites;
            }
            set
            {
                // Reference equality only: assigning a different collection with the same items
                // still raises a change.
                if (value == _pendingShareInvites)
                    return;

                _pendingShareInvites = value;
                RaisePropertyChanged(() => PendingShareInvites);
            }
        }

        /// <summary>
        /// This is a list of all active shares
        /// </summary>
        public RangeObservableCollection<FamilyShare> ActiveShares
        {
            get
            {
                // Lazy fill on first read, same as the pending list; later updates come from
                // RefreshLists.
                if (_activeShares == null)
                {
                    _activeShares = new RangeObservableCollection<FamilyShare>();
                    RefreshActiveShares();
                }
                return _activeShares;
            }
            set
            {
                if (value == _activeShares)
                    return;

                _activeShares = value;
                RaisePropertyChanged(() => ActiveShares);
            }
        }

        #region Member Events

        private RelayCommand _inviteMemberCommand;
        public RelayCommand InviteMemberCommand
        {
            get
            {
                // Each command is built once and cached, so bindings keep the same instance for
                // the life of the screen model.
                return _inviteMemberCommand ?? (_inviteMemberCommand = new RelayCommand(InviteMember));
            }
        }

        private RelayCommand<FamilyShare> _manageShareCommand;
        public RelayCommand<FamilyShare> ManageShareCommand
        {
            get
            {
                return _manageShareCommand ?? (_manageShareCommand = new RelayCommand<FamilyShare>(ManageShare));
            }
        }

        private RelayCommand<FamilyShare> _resendInviteCommand;
        public RelayCommand<FamilyShare> ResendInviteCommand
        {
            get
            {
                return _resendInviteCommand ?? (_resendInviteCommand = new RelayCommand<FamilyShare>(ResendInvite));
            }
        }

        private RelayCommand<FamilyShare> _revokeInviteCommand;
        public RelayCommand<FamilyShare> RevokeInviteCommand
        {
            get
            {
                return _revokeInviteCommand ?? (_revokeInviteCommand = new RelayCommand<FamilyShare>(RevokeInvite));
            }
        }
        #endregion

        #endregion

        #region Create Family

        private RelayCommand _createFamilyCommand;
        public RelayCommand CreateFamilyCommand
        {
            get
            {
                return _createFamilyCommand ?? (_createFamilyCommand = new RelayCommand(CreateFamily));
            }
        }

        /// <summary>
        /// This will send the user to the pages to create a family for their
        /// account.
        /// </summary>
        private void CreateFamily()
        {
            // Demo mode blocks every action that would create or change shared data and shows a
            // notice instead.
            if (GlobalSettings.IsDemoVersion)
            {
                DisplayDemoModeNotification();
                return;
            }

            // Nulling the locator entry makes the next read build a new screen model, so no state
            // is left from an earlier visit.
            _locator.CreateFamilyViewModel = null;
            _navigationService.NavigateToAsync(GlobalConstants.Pages.Settings.StartUp.CreateFamilyPage);
        }

        #endregion

        #region Member

        /// <summary>
        /// This method is called to send a new invite to a member.  This will navigate to the
        /// invite member page.
        /// </summary>
        private void InviteMember()
        {
            // Stop if this is a demo.
            if (GlobalSettings.IsDemoVersion)
            {
                DisplayDemoModeNotification();
                return;
            }

            // Cleared so the invite page opens empty rather than showing a previous or resent
            // invite.
            _locator.InviteMemberViewModel = null;

            _navigationService.NavigateToAsync(GlobalConstants.Pages.Settings.Sharing.InviteMemberPage);

        }

        /// <summary>
        /// This method is called to manage an existing share to a family.  This will navigate to the
        /// manage member page.
        /// </summary>
        private void ManageShare(FamilyShare share)
        {
            // Need to make sure the locator as a new instance of the page for the share.
            _locator.ManageMemberViewModel = null;
            // This read of the property creates the new instance; the share must be set before
            // navigation so the page binds to it.
            _locator.ManageMemberViewModel.SetFamilyShare(share);

            _navigationService.NavigateToAsync(GlobalConstants.Pages.Settings.Sharing.ManageMemberPage);
        }

        /// <summary>
        /// This method is called to re-send an existing invite to an iemail.  This will navigate 
        /// to the invite member page with date to send the invite again.
        /// </summary>
        private void ResendInvite(FamilyShare share)
        {
            // Reset first so the resend data lands on a fresh instance, not on an earlier invite
            // still held by the locator.
            _locator.InviteMemberViewModel = null;

            // Fill out the invite page to re-send the existing invite.
            _locator.InviteMemberViewModel.UpdateFamilyShareForUI(share);

            _navigationService.NavigateToAsync(GlobalConstants.Pages.Settings.Sharing.InviteMemberPage);
        }


        /// <summary>
        /// This method is called to revoke a pending invite to a member.  This will make a 
        /// REST call to make the invite expired.
        /// </summary>
        /// <param name="share"></param>
        private void RevokeInvite(FamilyShare share)
        {
            // Make sure the user is connected.
            if (!GlobalServices.DeviceInfoService.IsNetworkAvailable)
            {
                // Revoking needs the server, so without a network nothing is changed locally
                // either.
                GlobalServices.NotificationService.DisplayMessage(
                    FenraVel.Resx.Settings.Sharing.Locale_ManageSharing.Notification_NoInternet_Message,
                    FenraVel.Resx.Settings.Sharing.Locale_ManageSharing.Notification_NoInternet_Caption);
                return;
            }

            // Busy stays set while the prompt is open; every path through the callback clears it
            // again, including cancel and failure.
            IsBusy = true;

            // Need to send a confirm message
            GlobalServices.NotificationService.DisplayDestructivePrompt(
                FenraVel.Resx.Settings.Sharing.Locale_ManageSharing.Prompt_RevokeInvite_Caption,
                string.Format(FenraVel.Resx.Settings.Sharing.Locale_ManageSharing.Prompt_RevokeInvite_Message, share.Name),
                FenraVel.Resx.Settings.Sharing.Locale_ManageSharing.RevokeInvite_ButtonLabel,
                FenraVel.Resx.Shared.Locale_Shared.AppBar_Cancel,
                async (response) =>
                {
                    // The prompt returns the label of the tapped button, so the match is against
                    // the same localized revoke label passed in.
                    if (response == FenraVel.Resx.Settings.Sharing.Locale_ManageSharing.RevokeInvite_ButtonLabel)
                    {
                        // REST Call
                        try
                        {
                            // The server call comes first; the local copy is only changed once it
                            // succeeds, so a failure leaves local and server in step.
                            await GlobalServices.SyncEngine.RevokeFamilyShare(share);
                        }
                        catch (Exception ex)
                        {
                            GlobalServices.Analytics.TrackError(ex, "method", "Revoke Invite", false);
                            GlobalServices.NotificationService.DisplayMessage(
                                FenraVel.Resx.Settings.Sharing.Locale_ManageSharing.Error_RevokeInvite_Message + Environment.NewLine + FenraVel.Resx.Shared.Locale_Shared.Notification_Error_Reason + ex.Message,
                                FenraVel.Resx.Settings.Sharing.Locale_ManageSharing.Error_RevokeInvite_Caption);
                            // Clear busy here because the early return skips the clear at the end
                            // of the callback.
                            IsBusy = false;
                            return;
                        }

                        // Removed locally and saved before the refresh so the rebuilt list no
                        // longer holds the revoked invite.
                        _appSettings.ShareSettings.RemoveShareFromMyFamily(share);
                        _appSettings.SaveShareSettings();

                        // Refresh the page.
                        RefreshPendingInvites();

                        // The same text is passed as both message and caption.
                        GlobalServices.NotificationService.DisplayMessage(
                            FenraVel.Resx.Settings.Sharing.Locale_ManageSharing.Notification_InviteRevoked_Message,
                            FenraVel.Resx.Settings.Sharing.Locale_ManageSharing.Notification_InviteRevoked_Message);
                    }

                    IsBusy = false;

                });

        }

        #endregion

        #region Refresh

        /// <summary>
        /// This method will refresh the list of pending invites.
        /// </summary>
        private void RefreshPendingInvites()
        {
            // A null list on the settings means none are stored; the view is emptied rather than
            // left with stale rows.
            if (_appSettings.ShareSettings.PendingInvites == null)
            {
                PendingShareInvites.Clear();
                return;
            }

            // Get a list of all invites and sort it.
            PendingShareInvites.ClearWithAddRange(_appSettings.ShareSettings.PendingInvites.OrderBy(i => i.Name));
        }

        /// <summary>
        /// This method will refrsh the list of active shares.
        /// </summary>
        private void RefreshActiveShares()
        {
            // Same handling as pending invites: null stored list empties the view.
            if (_appSettings.ShareSettings.ActiveShares == null)
            {
                ActiveShares.Clear();
                return;
            }

            // Add the list of accepted invites.
            ActiveShares.ClearWithAddRange(_appSettings.ShareSettings.ActiveShares.OrderBy(s => s.Name));
        }

        #endregion

        #region Joined Families

        public ObservableCollection<FamilyShareWithFamily> MemberOfShares
        {
            get
            {
                // Lazy fill on first read; unlike the other two lists this one is replaced, not
                // refilled in place.
                if (_memberOfShares == null)
                {
                    _memberOfShares = new ObservableCollection<FamilyShareWithFamily>();
                    RefreshMemberOfShares();

                }
                return _memberOfShares;
            }
            set
            {
                if (value == _memberOfShares)
                    return;

                _memberOfShares = value;
                RaisePropertyChanged(() => MemberOfShares);
            }
        }
        private ObservableCollection<FamilyShareWithFamily> _memberOfShares;

        #endregion

        #region Join Family

        private RelayCommand _joinFamilyCommand;
        public RelayCommand JoinFamilyCommand
        {
            get
            {
                return _joinFamilyCommand ?? (_joinFamilyCommand = new RelayCommand(JoinFamily));
            }
        }

        private void JoinFamily()
        {
            if (GlobalSettings.IsDemoVersion)
            {
                DisplayDemoModeNotification();
                return;
            }

            _locator.JoinExistingFamilyViewModel = null;
            _navigationService.NavigateToAsync(GlobalConstants.Pages.Settings.Sharing.JoinExistingFamilyPage);
        }

        #endregion

        #region Hide Family

        private RelayCommand<FamilyShare> _hideFamilyCommand;
        public RelayCommand<FamilyShare> HideFamilyCommand
        {
            get
            {
                return _hideFamilyCommand ?? (_hideFamilyCommand = new RelayCommand<FamilyShare>(HideFamily));
            }
        }

        private void HideFamily(FamilyShare family)
        {
            // The hidden flag lives on the share's member settings, so toggling it keeps the
            // family's data in place.
            var m = family.MemberShareSettings;

            // Mark the family as hidden.  This will not physically remove the data from the database
            // so that if the family is unhidden all of the data will be available.
            if (m.IsHidden)
            {
                // Acts as a toggle: a hidden family becomes visible, otherwise it is hidden.
                m.IsHidden = false;
                var unhide = "Share unhidden";
                GlobalServices.DeviceNotificationService.DisplayToast(unhide);
                return;
            }

            m.IsHidden = true;
            var hide = "Share hidden";
            GlobalServices.DeviceNotificationService.DisplayToast(hide);
        }

        #endregion

        #region Manage Family

        private RelayCommand<FamilyShare> _manageFamilyCommand;
        public RelayCommand<FamilyShare> ManageFamilyCommand
        {
            get
            {
                return _manageFamilyCommand ?? (_manageFamilyCommand = new RelayCommand<FamilyShare>(ManageFamily));
            }
        }

        private void ManageFamily(FamilyShare share)
        {
            // Reset so the manage page gets a fresh instance for this share.
            _locator.ManageFamilyViewModel = null;

            // Need to set the family share and when finish navigate to the settings
            // page for the share.
            if (!_locator.ManageFamilyViewModel.SetFamilyShare(share))
                return;
            // Only navigate when the share was accepted by the manage screen model; otherwise stay
            // on this page.
            _navigationService.NavigateToAsync(GlobalConstants.Pages.Settings.Sharing.ManageFamilyPage);
        }

        #endregion

        #region Refresh Lists

        /// <summary>
        /// This method will refresh the list of families the user is a member of.
        /// </summary>
        private void RefreshMemberOfShares()
        {

            // Make sure the caregiver app is setup properly.
            if (_appSettings.ShareSettings.MemberOfShares == null)
            {
                // Null means the user is a member of no families.
                MemberOfShares.Clear();
                return;
            }


            // Shares with no matching family sort by "zzzzz", which places them after most named
            // families, usually at the end.
            var families = _appSettings.ShareSettings.MemberOfShares.Select(s => new FamilyShareWithFamily(s)).OrderBy(s => s.Family == null ? "zzzzz" : s.Family.Name).ToList();

            // A new collection is assigned so the setter raises a change and the view rebinds.
            MemberOfShares = new ObservableCollection<FamilyShareWithFamily>(families);
        }

        /// <summary>
        /// This method will refresh all lists for the page.
        /// </summary>
        public void RefreshLists()
        {
            // Called when returning to the page so edits made on child pages show up.
            RefreshPendingInvites();
            RefreshActiveShares();
            RefreshMemberOfShares();
        }

        #endregion

        #region Helper

        /// <summary>
        /// This will display a message about the functionality being disabled for the Demo mode.
        /// </summary>
        public void DisplayDemoModeNotification()
        {
            GlobalServices.NotificationService.DisplayMessage(
                FenraVel.Resx.Settings.Sharing.Locale_ManageSharing.Notification_Demo_Message,
                FenraVel.Resx.Settings.Sharing.Locale_ManageSharing.Notification_Demo_Caption);
        }
        #endregion

        /// <summary>
        /// This is used to remove handlers.  A dispose method is needed to
        /// make sure any live data bindings are destroyed on the UI.
        /// </summary>
        public override void Dispose()
        {
            // Null out all references
            _locator = null;

            // References are dropped so this screen model keeps no settings or locator alive after
            // disposal.
            _appSettings = null;

            base.Dispose();
        }

    }
}
