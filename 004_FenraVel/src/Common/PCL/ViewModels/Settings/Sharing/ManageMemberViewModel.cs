/*
 * Lets the family owner edit or remove one member's share. SetFamilyShare stores the share and has
 * SharingHelper fill in owned children and activities. Save checks the network and the share's
 * contents, and sends the share to the cloud. Only after the send succeeds does it store and
 * persist the share locally and navigate back. RemoveMember confirms with the user, then
 * RemoveMemberAfterConfirmation removes the share on the server and, on success, locally. `IsBusy`
 * is raised during these server calls and disables SaveCommand.
 */
using System;
using System.Linq;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using FenraVel.Common.Helpers;
using FenraVel.Common.PCL.Models.Enums.Setting.Sharing;
using FenraVel.Common.PCL.Models.Setting.Sharing;
using FenraVel.Common.Services;
using FenraVel.ViewModels.Base;
using FenraVel.Contracts.Services.Navigation;

namespace FenraVel.Common.PCL.ViewModels.Settings.Sharing
{
    public class ManageMemberViewModel : BrimebexViewModelBase
    {
        private FamilyShare _share;
        private RelayCommand _saveCommand;
        private RelayCommand _removeMemberCommand;

        public ManageMemberViewModel(INavigationService navigationService)
            : base(navigationService)
        {
        }

        public FamilyShare Share
        {
            get { return _share; }
            set
            {
                if (value == _share) return;
                _share = value;
                RaisePropertyChanged("Share");
            }
        }

        public RelayCommand SaveCommand
        {
            get
            {
                return _saveCommand
                       ?? (_saveCommand = new RelayCommand(Save, () => !IsBusy));
            }
        }

        private async void Save()
        {
            // The network check runs before validation, so an offline user sees the no-internet
            // message even when the input is invalid.
            if (!GlobalServices.DeviceInfoService.IsNetworkAvailable)
            {
                GlobalServices.NotificationService.DisplayMessage(
                    Resx.Settings.Sharing.Locale_ManageMember.Notification_NoInternet_Message,
                    Resx.Settings.Sharing.Locale_ManageMember.Notification_NoInternet_Caption);
                return;
            }

            if (!HasValidShareSettings()) return;
            IsBusy = true;

            try
            {
                await GlobalServices.SyncEngine.SendFamilyShareToCloud(Share);
            }
            catch (Exception ex)
            {
                // Falls back to an empty Id for analytics when `Share` is null.
                var id = Share == null ? "" : Share.Id.ToString();
                GlobalServices.Analytics.TrackError(ex, "ShareId", id, true);
                // The shown reason is the inner exception's message when there is one, otherwise
                // the exception's own message.
                GlobalServices.NotificationService.DisplayMessage(
                    Resx.Settings.Sharing.Locale_ManageMember.Notification_UnableToSave_Message + Environment.NewLine +
                    Resx.Shared.Locale_Shared.Notification_Error_Reason +
                    (ex.InnerException != null ? ex.InnerException.Message : ex.Message),
                    Resx.Settings.Sharing.Locale_ManageMember.Notification_UnableToSave_Caption);
                IsBusy = false;
                return;
            }

            // Local settings change only after the cloud call succeeds, so a failed send leaves
            // them as they were.
            GlobalSettings.AppSettings.ShareSettings.AddOrUpdateShareToMyFamily(Share);
            GlobalSettings.AppSettings.SaveShareSettings();

            IsBusy = false;
            _navigationService.GoBack();
        }

        public RelayCommand RemoveMemberCommand
        {
            get
            {
                return _removeMemberCommand
                       ?? (_removeMemberCommand = new RelayCommand(RemoveMember));
            }
        }

        /// <summary>
        /// Unlike Save, this method does not set `IsBusy`; that happens only after the user
        /// confirms.
        /// </summary>
        private void RemoveMember()
        {
            if (!GlobalServices.DeviceInfoService.IsNetworkAvailable)
            {
                GlobalServices.NotificationService.DisplayMessage(
                    Resx.Settings.Sharing.Locale_ManageMember.Notification_NoInternet_Message,
                    Resx.Settings.Sharing.Locale_ManageMember.Notification_NoInternet_Caption);
                return;
            }
            GlobalServices.NotificationService.DisplayDestructivePrompt(
                Resx.Settings.Sharing.Locale_ManageMember.Prompt_RemoveMember_Caption,
                Resx.Settings.Sharing.Locale_ManageMember.Prompt_RemoveMember_Message,
                Resx.Settings.Sharing.Locale_ManageMember.Prompt_RemoveMember_Remove_ButtonLabel,
                Resx.Shared.Locale_Shared.AppBar_Cancel,
                response =>
                {
                    if (response == Resx.Settings.Sharing.Locale_ManageMember.Prompt_RemoveMember_Remove_ButtonLabel)
                    {
                        RemoveMemberAfterConfirmation();
                    }
                });

        }

        private async void RemoveMemberAfterConfirmation()
        {
            IsBusy = true;
            try
            {
                await GlobalServices.SyncEngine.RemoveFamilyShare(Share);
            }
            catch (Exception ex)
            {
                // The error is tagged as "Revoke Invite" rather than with the share Id.
                GlobalServices.Analytics.TrackError(ex, "method", "Revoke Invite", false);
                GlobalServices.NotificationService.DisplayMessage(
                    Resx.Settings.Sharing.Locale_ManageMember.Notification_Error_RemoveMember_Message + Environment
                        .NewLine +
                    Resx.Shared.Locale_Shared.Notification_Error_Reason + ex.Message,
                    Resx.Settings.Sharing.Locale_ManageMember.Notification_Error_RemoveMember_Caption);

                IsBusy = false;
                return;
            }
            // The share is removed locally, persisted and confirmed with a toast only after the
            // server removal succeeds.
            GlobalSettings.AppSettings.ShareSettings.RemoveShareFromMyFamily(Share);
            GlobalSettings.AppSettings.SaveShareSettings();
            GlobalServices.DeviceNotificationService.DisplayToast(
                Resx.Settings.Sharing.Locale_ManageMember.Toast_MemberRemoved_Message);
            _navigationService.GoBack();
        }

        /// <summary>
        /// The helpers run after `Share` is assigned, so they work on the same instance the view
        /// binds to.
        /// </summary>
        public void SetFamilyShare(FamilyShare share)
        {
            Share = share;
            SharingHelper.UpdateOwnedChildrenOnFamilyShare(share);
            SharingHelper.AddActivitiesToFamilyShare(share);
        }

        /// <summary>
        /// A share passes if any child has `FullAccess`, or if some `CustomAccess` child has at
        /// least one activity not set to `Unknown`; its `Name` must also be non-blank. Example: a
        /// single `CustomAccess` child whose activities are all `Unknown` fails with the
        /// no-child-shared message. Changing one activity to another level moves on to the name
        /// check. Both messages come from the invite-member resources.
        /// </summary>
        private bool HasValidShareSettings()
        {
            // The list is materialized once because it is read twice below.
            var childAccessList = Share.ChildAccessList.ToList();
            bool isNoChildFullyShared = childAccessList.All(c => c.AccessLevel != ChildAccessLevelEnum.FullAccess);

            if (isNoChildFullyShared)
            {
                bool isAnyActivityShared = childAccessList
                    .Where(c => c.AccessLevel == ChildAccessLevelEnum.CustomAccess)
                    .Any(c => c.ChildActivityPermissions.Any(a => a.AccessLevel != ActivityAccessLevelEnum.Unknown));
                if (!isAnyActivityShared)
                {
                    GlobalServices.NotificationService.DisplayMessage(
                        Resx.Settings.Sharing.Locale_InviteMember.Notification_NoChildShared_Message,
                        Resx.Settings.Sharing.Locale_InviteMember.Notification_NoChildShared_Caption);
                    return false;
                }
            }
            if (string.IsNullOrWhiteSpace(Share.Name))
            {
                GlobalServices.NotificationService.DisplayMessage(
                    Resx.Settings.Sharing.Locale_InviteMember.Notification_NoName_Message,
                    Resx.Settings.Sharing.Locale_InviteMember.Notification_NoName_Caption);
                return false;
            }
            return true;
        }


        public override void Dispose()
        {
            // Clearing through the property raises a change notification when a share was set.
            Share = null;
            base.Dispose();
        }
    }
}
