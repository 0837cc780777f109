/*
 * Lets the user join another family by invite code. The code is checked against the cloud, then
 * rejected if the share is missing, no longer pending or belongs to the user's own family, and
 * otherwise accepted through the sync engine. When the user already has active child profiles,
 * JoinFamily pauses in ValidateDuplicateProfiles, which navigates to a duplicate-child page and
 * awaits a TaskCompletionSource that the page's completion message resolves. The locator's
 * DupChildJoinOptionsViewModel holds shared state: its WasChildInactivated flag decides whether a
 * selection check is sent after acceptance, or the inactivation is reverted after a failed
 * acceptance.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using FenraVel.Contracts.Services.Email;
using FenraVel.Contracts.Services.Navigation;
using FenraVel.Common.PCL.Models.Setting.Sharing;
using FenraVel.Common.PCL.ViewModels.Messages;
using FenraVel.Common.Services;
using FenraVel.Models.Setting;
using FenraVel.ViewModels;
using FenraVel.ViewModels.Base;
using Resource = FenraVel.Resx.Settings.Sharing.Locale_JoinExistingFamily;

namespace FenraVel.Common.PCL.ViewModels.Settings.Sharing
{
  public class JoinExistingFamilyViewModel : BrimebexViewModelBase
  {
    private string _inviteCode;
    public string InviteCode
    {
      get { return _inviteCode; }
      set
      {
        if (value == _inviteCode)
          return;

        _inviteCode = value;
        RaisePropertyChanged(() => InviteCode);
      }
    }

    private RelayCommand _joinFamilyCommand;
    /// <summary>
    /// JoinFamily is async void, so the command returns at its first await and any exception thrown
    /// past its catch blocks is not returned to the caller.
    /// </summary>
    public RelayCommand JoinFamilyCommand => _joinFamilyCommand ?? (_joinFamilyCommand = new RelayCommand(JoinFamily));

    private readonly ICommunicationService _communicationService;
    private readonly ViewModelLocator _locator;

    public JoinExistingFamilyViewModel(INavigationService navigationService,
      ICommunicationService communicationService,
      ViewModelLocator locator)
        : base(navigationService)
    {
      _communicationService = communicationService;
      _locator = locator;
    }

    /// <summary>
    /// Validates the code against the cloud to verify that a family share was shared under that code
    /// </summary>
    public async void JoinFamily()
    {
      // The network and empty-code checks run before IsBusy is set, so their returns need no
      // cleanup.
      if (!GlobalServices.DeviceInfoService.IsNetworkAvailable)
      {
        GlobalServices.NotificationService.DisplayMessage(Resource.Notification_NoInternet_Message,
          Resource.Notification_NoInternet_Caption);
        return;
      }

      // A local copy keeps the lookup, the error log and the support email on the same code even
      // if the bound property changes during the awaits.
      string inviteCode = InviteCode;
      if (string.IsNullOrWhiteSpace(inviteCode))
      {
        GlobalServices.NotificationService.DisplayMessage(Resource.Notification_EmptyInviteCode_Message,
          Resource.Notification_EmptyInviteCode_Caption);
        return;
      }

      IsBusy = true;

      // ensure share exists don't find it, cant proceed
      FamilyShare share = null;
      try
      {
        // The sync engine is created on demand if it does not exist yet.
        if (GlobalServices.SyncEngine == null)
        {
          ViewModelLocator.CreateSyncEngine();
        }

        share = await GlobalServices.SyncEngine.GetFamilyShareByInviteCode(inviteCode);
      }
      catch (Exception ex)
      {
        // A lookup exception is only logged. It leaves share null, which leads to the same
        // not-found prompt as a missing share.
        GlobalServices.Analytics.TrackError(ex, "Invite Code", inviteCode, isWarning: false);
      }

      // A missing share and a share no longer pending (accepted, revoked, removed, left) get the same message and support option.
      if (share == null || share.ShareStatus != global::FenraVel.Common.PCL.Models.Enums.Setting.Sharing.FamilyShareStatusEnum.Pending)
      {
        string contactUsLabel = Resource.Notify_AcceptInviteFailed_ContactUs_ButtonLabel;
        // The prompt is awaited. Only the contact button opens an email draft, whose body lists
        // the instance, install and user ids and the invite code.
        var resp = await GlobalServices.NotificationService.DisplayMessageWithPromptAsync(
          Resource.Notification_AcceptInviteFailed_Caption,
          Resource.Notification_AcceptInviteFailed_Message, new[] { FenraVel.Resx.Shared.Locale_Shared.OkButtonLabel, contactUsLabel });
        if (resp == contactUsLabel)
        {
          _communicationService.OpenNativeEmail("care@helpdesk.example",
            "Helpdesk Care - Accept Invite Failed",
            Environment.NewLine + Environment.NewLine + Environment.NewLine + Environment.NewLine + Environment.NewLine + Environment.NewLine +
            "------------" + Environment.NewLine +
            "Instance: " + GlobalSettings.AppSettings.DeviceInfo.InstanceId + Environment.NewLine +
            "Install: " + GlobalServices.Analytics.InstallId + Environment.NewLine +
            "User: " + GlobalSettings.AppSettings.UserAccount.UserId + Environment.NewLine +
            "Invite Code: " + inviteCode);
        }

        IsBusy = false;
        return;
      }

      // prevent user from joining own share
      var ownedFamily = GlobalSettings.AppSettings.OwnerOfFamily;
      // Skipped when the user owns no family. Otherwise, a share for the same FamilyId is refused.
      if (ownedFamily != null && share.FamilyId == ownedFamily.FamilyId)
      {
        GlobalServices.NotificationService.DisplayMessage(Resource.Notification_AcceptingInviteForOwnFamily_Message,
          Resource.Notification_AcceptingInviteForOwnFamily_Caption);
        IsBusy = false;
        return;
      }

      // The duplicate-child step runs only when the owned family has an active child. A false
      // result cancels the join without accepting.
      if (HasExistingChildProfiles())
      {
        var res = await ValidateDuplicateProfiles(share);
        if (!res)
        {
          IsBusy = false;
          return;
        }
      }

      try
      {
        await GlobalServices.SyncEngine.AcceptFamilyShare(share);

        if (GlobalSettings.AppSettings.UserAccount.Families != null)
        {
          // Initial syncing runs only when the account has a Families list, and the selection
          // check follows only if the duplicate page inactivated a child.
          await ViewModelLocator.CheckAndPeformInitialSyncingAsync(true, true);

          if (_locator.DupChildJoinOptionsViewModel.WasChildInactivated)
          {
            Messenger.Default.Send(new VerifySelectedFamilyAndChildMessage());
          }
        }

        // Reached only when acceptance and any syncing finished without throwing.
        GlobalSettings.AppSettings.ResetLastRegisteredPushNotificationChannel();
      }
      catch (Exception ex)
      {
        // On failure, the user is told and the busy state is cleared first. Then an inactivated
        // child is reverted, and a failed revert is logged separately so it cannot hide the
        // original error.
        GlobalServices.Analytics.TrackError(ex, "Accept ShareId", share.Id.ToString(), isWarning: false);

        GlobalServices.NotificationService.DisplayMessage(Resource.Notification_AcceptInviteError_Message,
          Resource.Notification_AcceptInviteError_Caption);

        IsBusy = false;

        //try to revert child if the share was rejected
        try
        {
          var childrenVm = _locator.DupChildJoinOptionsViewModel;
          if (childrenVm.WasChildInactivated)
          {
            childrenVm.RevertChildInactivation();
            Messenger.Default.Send(new VerifySelectedFamilyAndChildMessage());
          }
        }
        catch (Exception ex1)
        {
          GlobalServices.Analytics.TrackError(ex1, "Accept ShareId Unable To Reactive Child", share.Id.ToString(), isWarning: false);
        }

        return;
      }

      // Cleared only on success, so after a failure the code stays in the field for another
      // attempt.
      InviteCode = string.Empty;

      Messenger.Default.Send(new InviteAcceptedMessage());
      GlobalServices.NotificationService.DisplayMessageWithPrompt(Resource.Notification_AcceptInviteSuccess_Caption, Resource.Notification_AcceptInviteSuccess_Message, new[] { FenraVel.Resx.Shared.Locale_Shared.OkButtonLabel },
       (p) =>
       {
         Messenger.Default.Send(new InitSystemMessage(SourceActionTypeEnum.SuccessfullyJoinedFamily));
       });
    }

    /// <summary>
    /// Null children and inactive children do not count. For example, [null, inactive] gives false,
    /// any active child gives true, and a missing family or children list gives false.
    /// </summary>
    private bool HasExistingChildProfiles()
    {
      var ownedFamily = GlobalSettings.AppSettings.OwnerOfFamily;
      if (ownedFamily?.Children != null)
      {
        if (ownedFamily.Children.Any(c => c != null && !c.IsInactive))
        {
          return true;
        }
      }

      return false;
    }

    /// <summary>
    /// Holds the pending answer from the duplicate-child page and is set back to null once the
    /// completion message resolves it.
    /// </summary>
    private TaskCompletionSource<bool> _validateDuplicateTcs;
    private async Task<bool> ValidateDuplicateProfiles(FamilyShare share)
    {
      // A new source on each call replaces any earlier one.
      _validateDuplicateTcs = new TaskCompletionSource<bool>();
      try
      {
        // always guarantee a fresh instance
        _locator.DupChildJoinOptionsViewModel = null;
        await _locator.DupChildJoinOptionsViewModel.PrepData(share);
      }
      catch (Exception ex)
      {
        // The share id is logged as empty when share is null.
        string shareId = string.Empty;
        if (share != null)
        {
          shareId = share.Id.ToString();
        }

        GlobalServices.Analytics.TrackError(ex, new System.Collections.Generic.Dictionary<string, string>() {
            { "method", "ValidateDuplicateProfiles.DupChildJoinOptionsViewModel.PrepData" },
            { "ShareId", shareId },
            { "HasInternet", GlobalServices.DeviceInfoService.IsNetworkAvailable.ToString() },
          }, true);

        GlobalServices.NotificationService.DisplayMessage(Resource.Notification_AcceptInviteDupVerificationError_Message,
         Resource.Notification_AcceptInviteDupVerificationError_Caption);
        return false;
      }

      // The handler is registered after navigation and unregisters itself on the first message, so
      // it completes the task only once and passes WasSuccessful through.
      await _navigationService.NavigateToAsync(GlobalConstants.Pages.Settings.Sharing.DupChildJoinOptionsPage);

      Messenger.Default.Register<DupChildJoinOptionsCompletedMessage>(this, (m) =>
      {
        Messenger.Default.Unregister<DupChildJoinOptionsCompletedMessage>(this);
        _validateDuplicateTcs?.TrySetResult(m.WasSuccessful);
        _validateDuplicateTcs = null;
      });

      // JoinFamily stays suspended here, with IsBusy still true, until the duplicate-child page
      // sends its completion message.
      return await _validateDuplicateTcs.Task;
    }
  }
}
