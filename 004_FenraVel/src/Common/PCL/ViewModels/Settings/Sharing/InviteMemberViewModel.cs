/*
 * Creates a pending family share for one family, checks it, uploads it through the sync engine,
 * asks the deep-linking service for a link that carries the share's invite code, saves the share
 * locally, and then passes a composed invitation to SMS, email or the clipboard. InviteMember
 * drives the whole flow in order: checks, cloud send, link creation (retried once after one
 * second), local save, dispatch and navigation back. The FamilyShare property also acts as a send
 * guard. It is cleared while the invite is in flight and restored on a send or link failure, so
 * the UI can try again. A per-instance flag turns the second failure into a prompt that offers to
 * email support.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;
using System.Threading.Tasks;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using FenraVel.Contracts.Services.Email;
using FenraVel.Contracts.Services.Navigation;
using FenraVel.Common.PCL.Contracts.Services.DeepLinking;
using FenraVel.Common.PCL.Models.Enums.Setting.Sharing;
using FenraVel.Common.PCL.Models.Setting.Sharing;
using FenraVel.Common.PCL.ViewModels.Messages;
using FenraVel.Common.Services;
using FenraVel.Resx;
using FenraVel.ViewModels;
using FenraVel.ViewModels.Base;
using Resource = FenraVel.Resx.Settings.Sharing.Locale_InviteMember;
using FenraVel.Common.PCL.Contracts.Services.Notification;

namespace FenraVel.Common.PCL.ViewModels.Settings.Sharing
{
  public class InviteMemberViewModel : BrimebexViewModelBase
  {
    /// <summary>
    /// Set by the first failure in either the cloud send or link creation, and never cleared. Every
    /// later failure on the same instance therefore shows the support prompt instead of the plain
    /// message.
    /// </summary>
    bool _errorOccurredWhileCreatingShare;

    private FamilyShare _familyShare;
    public FamilyShare FamilyShare
    {
      get { return _familyShare; }
      set
      {
        if (value == _familyShare) return;
        _familyShare = value;
        RaisePropertyChanged(() => FamilyShare);
      }
    }

    private string _isBusyMessage;
    public string IsBusyMessage
    {
      get { return _isBusyMessage; }
      set
      {
        if (value == _isBusyMessage) return;
        _isBusyMessage = value;
        RaisePropertyChanged(() => IsBusyMessage);
      }
    }

    private RelayCommand<MemberInviteTypeEnum> _inviteMemberCommand;
    public RelayCommand<MemberInviteTypeEnum> InviteMemberCommand
    {
      get
      {
        // Built on first access only. The async lambda is not awaited by the command, so Execute
        // returns at InviteMember's first await while the rest runs on.
        return _inviteMemberCommand ?? (_inviteMemberCommand = new RelayCommand<MemberInviteTypeEnum>(async (t) => await InviteMember(t)));
      }
    }

    private readonly IDeepLinkingService _deepLinkingService;
    private readonly IDevicePermissionService _devicePermissionService;

    public InviteMemberViewModel(INavigationService navigationService, System.Guid familyId, IDeepLinkingService deepLinkingService, IDevicePermissionService devicePermissionService)
        : base(navigationService)
    {
      _deepLinkingService = deepLinkingService;
      _devicePermissionService = devicePermissionService;
      // CreateNewFamilyShare has already set the property through UpdateFamilyShareForUI, so this
      // stores the same reference again.
      _familyShare = CreateNewFamilyShare(familyId);
    }

    /// <summary>
    /// Validation, the notification permission and network availability are checked before IsBusy
    /// is set, so their early returns leave no busy state to undo.
    /// </summary>
    private async Task InviteMember(MemberInviteTypeEnum inviteType)
    {
      // Validate settings for this share.
      if (!HasValidShareSettings()) return;
      if (!(await _devicePermissionService.IsBackgroundNotificationsEnabled()))
      {
        // Instead of sending, this asks the UI to prompt for the sharing-notification permission;
        // the user must invoke the command again afterwards.
        Messenger.Default.Send(new ShowEnablePermissionMessage(PermissionRequestTypeEnum.SharingNotification));
        return;
      }

      if (!GlobalServices.DeviceInfoService.IsNetworkAvailable)
      {
        GlobalServices.NotificationService.DisplayMessage( Resource.Notification_NoInternet_Message,
          Resource.Notification_NoInternet_Caption);
        return;
      }

      IsBusy = true;
      IsBusyMessage = Resource.GeneratingLink_BusyMessage;

      // All later steps use this local reference, because the property is null until it is
      // restored or reassigned below.
      var familyShare = FamilyShare;
      FamilyShare = null; // Reset this to null so UI can't resend. Will be reassigned in case of error

      // The stopwatch is restarted after each successful step, so each tracked ElapsedTime covers
      // that step alone and not the whole flow.
      var stopWatch = new Stopwatch();
      stopWatch.Start();

      // Captured once so the support-prompt callbacks and the message composition read the same
      // settings object.
      var appSettings = GlobalSettings.AppSettings;

      try
      {
        await GlobalServices.SyncEngine.SendFamilyShareToCloud(familyShare);
        GlobalServices.Analytics.TrackEvent("ShareInvite", "SendFamilyShareToCloud", new Dictionary<string, string>
              {
                { "ElapsedTime", stopWatch.ElapsedMilliseconds.ToString() }
              });
        stopWatch.Restart();
      }
      catch (Exception ex)
      {
        string s = (familyShare == null) ? "" : familyShare.Id.ToString();
        GlobalServices.Analytics.TrackError(ex, "ShareId", s, isWarning: false);
        // First failure: a plain message. Any later failure: a prompt with a support button and an
        // OK button, where only the support button opens an email draft.
        if (!_errorOccurredWhileCreatingShare)
        {
          _errorOccurredWhileCreatingShare = true;
          GlobalServices.NotificationService.DisplayMessage(Resource.Notification_ShareCreateFailed_FirstMessage,
            Locale_Main.GenericErrorOccurred_NotificationCaption);
        }
        else
        {
          string supportButtonLabel = Resource.Notification_ShareCreatedFailed_ContactSupport_ButtonLabel;
          GlobalServices.NotificationService.DisplayMessageWithPrompt(Locale_Main.GenericErrorOccurred_NotificationCaption,
              Resource.Notification_ShareCreateFailed_SecondMessage,
              new[] { supportButtonLabel, FenraVel.Resx.Shared.Locale_Shared.OkButtonLabel }, (resp) =>
              {
                if (resp == supportButtonLabel)
                {
                  // The subject takes the first eight characters of the user id's string form in
                  // upper case, and the body starts with blank lines for the user to write in,
                  // followed by the instance and user ids.
                  string user_id = appSettings.UserAccount.UserId.ToString();
                  GlobalServices.CommunicationService.OpenNativeEmail("care@helpdesk.example",
                    "Helpdesk Care - Id: " + user_id.Substring(0, 8).ToUpperInvariant(),
                    Environment.NewLine + Environment.NewLine + Environment.NewLine + Environment.NewLine + Environment.NewLine + Environment.NewLine +
                    "------------" + Environment.NewLine +
                    "Error while creating share.Instance Id " + appSettings.DeviceInfo.InstanceId + Environment.NewLine +
                    "User Id " + user_id);
                }
              });
        }

        // Restoring the share re-enables sending. The busy state is cleared because this path
        // returns before the local save.
        FamilyShare = familyShare; // reassign it for retry
        IsBusyMessage = string.Empty;
        IsBusy = false;
        return;
      }

      string branchLink = null;
      // The inner catch retries link creation exactly once. If the retry throws, the exception
      // reaches the outer catch, which treats it the same way as a failed cloud send.
      try
      {
        try
        {
          branchLink = await CreateBranchLink(appSettings, familyShare);
          GlobalServices.Analytics.TrackEvent("ShareInvite", "CreateBranchLink1", new Dictionary<string, string>
                {
                  { "ElapsedTime", stopWatch.ElapsedMilliseconds.ToString() }
                });
          stopWatch.Restart();
        }
        catch (Exception ex)
        {
          string s = (familyShare == null) ? "" : familyShare.Id.ToString();
          GlobalServices.Analytics.TrackError(ex, new Dictionary<string, string>()
            {
              { "CreateBranchLink.ShareId", s},
              { "First Attempt", "True" }
            }, true);
          // Waits one second before the single retry.
          await Task.Delay(1000);

          branchLink = await CreateBranchLink(appSettings, familyShare);
          GlobalServices.Analytics.TrackEvent("ShareInvite", "CreateBranchLink2", new Dictionary<string, string>
              {
                { "ElapsedTime", stopWatch.ElapsedMilliseconds.ToString() }
              });
          stopWatch.Restart();
        }
      }
      catch (Exception ex1)
      {
        string s1 = (familyShare == null) ? "" : familyShare.Id.ToString();
        GlobalServices.Analytics.TrackError(ex1, "CreateBranchLink.ShareId", s1, isWarning: false);
        if (!_errorOccurredWhileCreatingShare)
        {
          _errorOccurredWhileCreatingShare = true;
          GlobalServices.NotificationService.DisplayMessage(Resource.Notification_ShareCreateFailed_FirstMessage,
            Locale_Main.GenericErrorOccurred_NotificationCaption);
        }
        else
        {
          string supportButtonLabel = Resource.Notification_ShareCreatedFailed_ContactSupport_ButtonLabel;
          GlobalServices.NotificationService.DisplayMessageWithPrompt(Locale_Main.GenericErrorOccurred_NotificationCaption,
              Resource.Notification_ShareCreateFailed_SecondMessage,
              new[] { supportButtonLabel, FenraVel.Resx.Shared.Locale_Shared.OkButtonLabel }, (resp) =>
              {
                if (resp == supportButtonLabel)
                {
                  string user_id = appSettings.UserAccount.UserId.ToString();
                  GlobalServices.CommunicationService.OpenNativeEmail("care@helpdesk.example",
                    "Helpdesk Care - Id: " + user_id.Substring(0, 8).ToUpperInvariant(),
                    Environment.NewLine + Environment.NewLine + Environment.NewLine + Environment.NewLine + Environment.NewLine + Environment.NewLine +
                    "------------" + Environment.NewLine +
                    "Error while creating share. (2)Instance Id " + appSettings.DeviceInfo.InstanceId + Environment.NewLine +
                    "User Id " + user_id);
                }
              });
        }

        FamilyShare = familyShare; // reassign it for retry
        IsBusyMessage = string.Empty;
        IsBusy = false;
        return;
      }

      // The share is saved locally only after both the cloud send and the link creation have
      // succeeded.
      appSettings.ShareSettings.AddOrUpdateShareToMyFamily(familyShare);
      appSettings.SaveShareSettings();

      // ensure we have the right OwnedFamily reference for UI
      UpdateFamilyShareForUI(familyShare);
      FamilyShare = familyShare;

      var comm = GlobalServices.CommunicationService;
      // Only children with Full or Custom access are named. For example, Ana (Full), Ben (Custom)
      // and Cy at any other level give "Ana, Ben".
      string childrenCsv = String.Join(", ", familyShare.ChildAccessList.Where(c => c.AccessLevel == ChildAccessLevelEnum.FullAccess || c.AccessLevel == ChildAccessLevelEnum.CustomAccess).Select(c => c.Name));
      // The format receives, in order: the share's name, the children list, the link followed by a
      // new line, the invite-code prefix, a space and the code, and finally the owner's account
      // name.
      string message = String.Format(Resource.InviteMember_Message, familyShare.Name, childrenCsv, branchLink + Environment.NewLine + Resource.InviteMember_InviteCodePrefix + " " + familyShare.InviteCode, appSettings.UserAccount.Name);

      // No default branch: any other invite type opens nothing, but the event is still tracked and
      // navigation still goes back.
      switch (inviteType)
      {
        case MemberInviteTypeEnum.SMS:
          comm.OpenNativeSMS(String.Empty, message);
          break;
        case MemberInviteTypeEnum.Email:
          // Only the email path catches errors. Because the share is already saved, a failure
          // shows a notice and the flow still tracks the event and navigates back.
          try
          {
            comm.OpenNativeEmail(String.Empty, Resource.InviteMember_EmailSubject, message);
          }
          catch (Exception ex)
          {
            GlobalServices.Analytics.TrackError(ex, "InviteMember", "Email failed", isWarning: false);
            GlobalServices.NotificationService.DisplayMessage("Uh-oh",
                "The share was created, but there was a problem opening up the email app. Please click 'Resend' to try again");
          }
          break;
        case MemberInviteTypeEnum.CopyLink:
          comm.CopyToClipboard(message);
          GlobalServices.NotificationService.DisplayMessage(Resource.Notification_InviteCopiedToClipboard_Message,
                                                          Resource.Notification_InviteCopiedToClipboard_Caption);
          break;
      }

      GlobalServices.Analytics.TrackEventDuringOnboarding("ShareInviteCreated", new Dictionary<string, string>() { { "InviteType", inviteType.ToString() } });
      await _navigationService.GoBack();
    }

    /// <summary>
    /// Packs the owner's account name, the invitee name and the invite code into a LinkInvite under
    /// the key "Invite", passes null as the second argument, and returns whatever link the service
    /// produces.
    /// </summary>
    private async Task<string> CreateBranchLink(FenraVel.Models.Setting.ApplicationSettings appSettings, FamilyShare familyShare)
    {
      var inviteParams = new LinkInvite
      {
        OwnerOfFamily = appSettings.UserAccount.Name,
        InviteeName = familyShare.Name,
        InviteCode = familyShare.InviteCode,
      };

      var dic = new Dictionary<string, object>
                {
                 {"Invite",inviteParams}
                };
      var link = await _deepLinkingService.CreateDeepLink(dic, null);
      return link;
    }

    /// <summary>
    /// New shares start Pending (until the member accepts the invite), with view-only milk bank access.
    /// </summary>
    private FamilyShare CreateNewFamilyShare(Guid familyId)
    {
      var newFamilyShare = new FamilyShare
      {
        ShareStatus = FamilyShareStatusEnum.Pending,
        FamilyId = familyId,
        MilkBankAccessLevel = FenraVel.Models.Enums.Setting.Sharing.MilkBankAccessLevelEnum.ViewOnly
      };

      // Runs during construction while _familyShare is still null, so the property setter fires
      // and raises a change notification.
      UpdateFamilyShareForUI(newFamilyShare);
      return newFamilyShare;
    }

    /// <summary>
    /// The property is assigned only when the reference differs. The SharingHelper refresh always
    /// runs on the given share, even when it is already the current one.
    /// </summary>
    public void UpdateFamilyShareForUI(FamilyShare share)
    {
      if (_familyShare != share)
        FamilyShare = share;

      SharingHelper.UpdateOwnedChildrenOnFamilyShare(share);
      SharingHelper.AddActivitiesToFamilyShare(share);
    }

    /// <summary>
    /// Rejects a share that grants nothing, as ManageMemberViewModel does: no child with Full access,
    /// and no Custom-access child with any activity permission set. After that, a non-blank name is required.
    /// </summary>
    private bool HasValidShareSettings()
    {

      // Copied to a list because it is scanned twice. A share passes if any child has Full access,
      // or if any Custom-access child has a permission other than Unknown. A Custom child whose
      // permissions are all Unknown plus children at other levels fails.
      var childAccessList = FamilyShare.ChildAccessList.ToList();
      if (childAccessList.All(c => c.AccessLevel != ChildAccessLevelEnum.FullAccess) &&
          !childAccessList.Where(c => c.AccessLevel == ChildAccessLevelEnum.CustomAccess).Any(c => c.ChildActivityPermissions.Any(a => a.AccessLevel != ActivityAccessLevelEnum.Unknown)))
      {
        GlobalServices.NotificationService.DisplayMessage( Resource.Notification_NoChildShared_Message,
          Resource.Notification_NoChildShared_Caption);
        return false;
      }

      // Checked second, so a share that fails both checks shows only the access message.
      if (string.IsNullOrWhiteSpace(FamilyShare.Name))
      {
        GlobalServices.NotificationService.DisplayMessage( Resource.Notification_NoName_Message,
          Resource.Notification_NoName_Caption);
        return false;
      }

      return true;
    }
  }
}
