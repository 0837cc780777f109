/*
 * Lets a member of a family share edit the nicknames they see for that family and its children,
 * and leave the share. SetFamilyShare must run first: it stores `_share`, finds the matching local
 * family and builds `ShareSettings` from the share's stored settings plus one entry per local
 * child. Save checks the nicknames, attaches the settings to `_share`, stores and persists them,
 * then navigates back and starts a sync. LeaveFamilyShare asks for confirmation, calls the sync
 * engine, then drops the share and the family locally. `_share` and `_appSettings` are shared by
 * these paths and cleared in Dispose.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using FenraVel.Common.Helpers;
using FenraVel.Common.PCL.Models.Setting.Sharing;
using FenraVel.Common.PCL.ViewModels.Messages;
using FenraVel.Common.Services;
using FenraVel.ViewModels.Base;
using FenraVel.Contracts.Services.Navigation;
using ViewModelLocator = FenraVel.ViewModels.ViewModelLocator;

namespace FenraVel.Common.PCL.ViewModels.Settings.Sharing
{
    public class ManageFamilyViewModel : BrimebexViewModelBase
    {
        /// <summary>
        /// Captured once in the constructor. LeaveFamilyShare works through this reference, while
        /// Save goes through `GlobalSettings.AppSettings` directly.
        /// </summary>
        private FenraVel.Models.Setting.ApplicationSettings _appSettings;
        private FamilyShare _share;
        private MemberShareSettings _shareSettings;
        private RelayCommand _saveCommand;
        private RelayCommand _leaveFamilyShareCommand;

        public ManageFamilyViewModel(INavigationService navigationService)
            : base(navigationService)
        {
            _appSettings = GlobalSettings.AppSettings;
        }

        public MemberShareSettings ShareSettings
        {
            get { return _shareSettings; }
            set
            {
                if (value == _shareSettings) return;
                _shareSettings = value;
                RaisePropertyChanged("ShareSettings");
            }
        }

        /// <summary>
        /// Plain auto-property with no change notification. SetFamilyShare sets it before
        /// `ShareSettings` raises its notification.
        /// </summary>
        public string FamilyName { get; set; }

        public RelayCommand SaveCommand
        {
            get
            {
                // The command is built on first access, and its can-execute check reports false
                // while `IsBusy` is set.
                return _saveCommand
                       ?? (_saveCommand = new RelayCommand(Save, () => !IsBusy));
            }
        }

        private void Save()
        {
            // Order matters here: the settings are flagged, attached to `_share`, stored and
            // persisted before the message, the navigation and the sync run. If validation fails,
            // nothing is written.
            if (!HasValidShareSettings()) return;
            ShareSettings.SendToServer = true;
            _share.MemberShareSettings = ShareSettings;
            GlobalSettings.AppSettings.ShareSettings.AddOrUpdateMemberOfShare(_share);
            GlobalSettings.AppSettings.SaveShareSettings();
            Messenger.Default.Send(new FamilyChildDataReceivedFromServerMessage());
            _navigationService.GoBack();
            // The sync is started after `GoBack` and is not awaited here.
            ViewModelLocator.SyncSharesAsync(false);
        }

        /// <summary>
        /// Fails on the first blank nickname, checking the family's nickname first and then each
        /// child's in order. Null, empty and whitespace-only values all count as blank, so "  "
        /// fails. Every failure shows the same no-name message.
        /// </summary>
        private bool HasValidShareSettings()
        {
            if (string.IsNullOrWhiteSpace(ShareSettings.FamilyNickName))
            {
                GlobalServices.NotificationService.DisplayMessage(
                    Resx.Settings.Sharing.Locale_ManageFamily.Notification_NoName_Message,
                    Resx.Settings.Sharing.Locale_ManageFamily.Notification_NoName_Caption);

                return false;
            }
            foreach (MemberChildSettings child in ShareSettings.ChildSettings)
            {
                if (string.IsNullOrWhiteSpace(child.NickName))
                {
                    GlobalServices.NotificationService.DisplayMessage(
                        Resx.Settings.Sharing.Locale_ManageFamily.Notification_NoName_Message,
                        Resx.Settings.Sharing.Locale_ManageFamily.Notification_NoName_Caption);
                    return false;
                }
            }
            return true;
        }

        public RelayCommand LeaveFamilyShareCommand
        {
            get { return _leaveFamilyShareCommand ?? (_leaveFamilyShareCommand = new RelayCommand(LeaveFamilyShare)); }
        }

        private void LeaveFamilyShare()
        {
            // Offline, the method returns before `IsBusy` is touched and before any prompt is
            // shown.
            if (!GlobalServices.DeviceInfoService.IsNetworkAvailable)
            {
                GlobalServices.NotificationService.DisplayMessage(
                    Resx.Settings.Sharing.Locale_ManageFamily.Notification_NoInternet_Message,
                    Resx.Settings.Sharing.Locale_ManageFamily.Notification_NoInternet_Caption);
                return;
            }
            // `IsBusy` is raised before the prompt. The callback clears it on every path: a cancel
            // falls through to the final reset, a failure resets it before returning, and a
            // success reaches the final reset.
            IsBusy = true;
            GlobalServices.NotificationService.DisplayDestructivePrompt(
                Resx.Settings.Sharing.Locale_ManageFamily.Prompt_LeaveFamily_Caption,
                Resx.Settings.Sharing.Locale_ManageFamily.Prompt_LeaveFamily_Message,
                Resx.Settings.Sharing.Locale_ManageFamily.Prompt_LeaveFamily_LeaveButtonLabel,
                Resx.Shared.Locale_Shared.AppBar_Cancel,
                async response =>
                {
                    // The response is compared against the leave button's label text, so any other
                    // response only clears `IsBusy`.
                    if (response == Resx.Settings.Sharing.Locale_ManageFamily.Prompt_LeaveFamily_LeaveButtonLabel)
                    {
                        try
                        {
                            await GlobalServices.SyncEngine.LeaveFamilyShare(_share);
                        }
                        catch (Exception ex)
                        {
                            // The error is tracked with the share Id. Local settings and families
                            // are left untouched, so the app still lists the share.
                            GlobalServices.Analytics.TrackError(ex, "Leave ShareId", _share.Id.ToString(), false);
                            GlobalServices.NotificationService.DisplayMessage(
                                Resx.Settings.Sharing.Locale_ManageFamily.Notification_LeaveFamily_Error_Message,
                                Resx.Settings.Sharing.Locale_ManageFamily.Notification_LeaveFamily_Error_Caption);
                            IsBusy = false;

                            return;
                        }
                        // Despite its name, this local variable holds the user account, not the
                        // settings.
                        var appSettings = _appSettings.UserAccount;
                        _appSettings.ShareSettings.RemoveMemberOfShare(_share);
                        appSettings.Families.Remove(f => f.FamilyId == _share.FamilyId);
                        GlobalServices.DeviceNotificationService.DisplayToast(
                            Resx.Settings.Sharing.Locale_ManageFamily.LeftFamily_Toast);
                        // If no family remains, `InitSystemMessage(false)` is sent instead of
                        // navigating back.
                        if (appSettings.Families.Count == 0)
                        {
                            Messenger.Default.Send(new InitSystemMessage(false));
                        }
                        else
                        {
                            _navigationService.GoBack();
                        }

                    }

                    IsBusy = false;
                }
                );
        }

        /// <summary>
        /// Returns false when no local family has the share's `FamilyId`, or when that family has
        /// no children. `_share` is already assigned in that case. Example: local children A(id 1)
        /// and B(id 2), with stored settings holding id 2 as "Bee" and an entry for id 3. The
        /// result keeps "Bee", adds id 1 with nickname "A", and leaves id 3 in place, all sorted by
        /// `Name`.
        /// </summary>
        public bool SetFamilyShare(FamilyShare share)
        {
            _share = share;
            var myFamily = _appSettings.UserAccount.Families.FirstOrDefault(f => f.FamilyId == share.FamilyId);
            if (myFamily == null || myFamily.Children == null || myFamily.Children.Count == 0) return false;    // If we don't have a local family, return
            FamilyName = myFamily.Name;

            // The defaults use the family name as the nickname and tie the settings to the share
            // Id. CopyFromAnother is applied only when the share already carries settings.
            var shareSettings = new MemberShareSettings { FamilyNickName = myFamily.Name, FamilyShareId = share.Id };
            if (share.MemberShareSettings != null) shareSettings.CopyFromAnother(share.MemberShareSettings);

            // The copied settings may have no child collection, so a new one is used in that case.
            var children = shareSettings.ChildSettings ?? new RangeObservableCollection<MemberChildSettings>();
            foreach (var child in myFamily.Children)
            {
                var childSettings = children.FirstOrDefault(c => c.ChildId == child.ChildId);
                if (childSettings == null)
                {
                    childSettings = new MemberChildSettings { ChildId = child.ChildId, NickName = child.Name, Color = child.Color};
                    children.Add(childSettings);
                }
                // `Name` is refreshed from the local child for both new and existing entries, so
                // sorting uses current names. Existing nicknames are kept.
                childSettings.Name = child.Name;
            }
            // The sort is materialized into a list before `ClearWithAddRange`, so the query is not
            // reading the collection while it is being cleared.
            var childList = children.OrderBy(c => c.Name).ToList();
            children.ClearWithAddRange(childList);
            shareSettings.ChildSettings = children;
            // Assigning through the property raises a single change notification, and only after
            // the settings are fully built.
            ShareSettings = shareSettings;

            return true;
        }

        public override void Dispose()
        {
            _appSettings = null;
            _share = null;

            base.Dispose();
        }
    }
}
