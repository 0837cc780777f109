/*
 * Edits a bound list of bottle-feeding content entries. It adds entries that follow the user's
 * metric setting, removes entries after a confirmation prompt, and puts back a blank entry if a
 * delete empties the list. The collection arrives through a one-way bindable property, and both
 * commands do nothing while it is null. After each change the panel raises a change notification
 * for ShowDividerLine, because that computed property reads the count and is not notified any
 * other way.
 */
using System;
using System.Threading.Tasks;
using FenraVel.Common.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using locale = FenraVel.Resx.DailyActivity.BottleFeeding.Locale_BottleFeeding;
using constants = DalbeTro.Common.Constants;
using comControls = DalbeTro.Common.CustomControls;
using buttons = DalbeTro.Common.CustomControls.Buttons;
using GlobalServices = FenraVel.Common.Services.GlobalServices;
using GlobalSettings = FenraVel.Common.Services.GlobalSettings;
using commonModels = FenraVel.Models;
using Models = FenraVel.Models.DailyActivity;
using ModelPath = FenraVel.Models;
using SettingModel = FenraVel.Models.Setting;
using parent = FenraVel.Common.Services;
using settingModels = FenraVel.Models.Setting;

namespace DalbeTro.Pages.DailyActivities.InputPanels.PanelParts
{
  [XamlCompilation(XamlCompilationOptions.Compile)]
  public partial class BottleFeedingContentInputPanel : StackLayout
  {
    /// <summary>
    /// The default is null until a binding supplies a collection, so every member that uses it
    /// checks for null first.
    /// </summary>
    public static readonly BindableProperty BP_BottleFeedingContentsProperty =
      BindableProperty.Create(
          propertyName: nameof(BP_BottleFeedingContents),
          returnType: typeof(RangeObservableCollection<Models.BottleFeedingContent>),
          declaringType: typeof(BottleFeedingContentInputPanel),
          defaultValue: null,
          defaultBindingMode: BindingMode.OneWay);

    /// <summary>
    /// With a null collection the lifted comparison null &gt; 1 is false, so the line shows only
    /// when there are two or more entries.
    /// </summary>
    public bool ShowDividerLine => BP_BottleFeedingContents?.Count > 1;

    public BottleFeedingContentInputPanel()
    {
      InitializeComponent();
    }

    public RangeObservableCollection<Models.BottleFeedingContent> BP_BottleFeedingContents
    {
      set { SetValue(BP_BottleFeedingContentsProperty, value); }
      get { return (RangeObservableCollection<Models.BottleFeedingContent>)GetValue(BP_BottleFeedingContentsProperty); }
    }

    /// <summary>
    /// Each read of this property returns a new Command instance wrapping the same handler.
    /// </summary>
    public Command AddNewBottleFeedingContentCommand
    {
      get { return new Command(AddNewBottleFeedingContent); }
    }

    private void AddNewBottleFeedingContent()
    {
      if (BP_BottleFeedingContents == null)
      {
        return;
      }

      BP_BottleFeedingContents.Add(new Models.BottleFeedingContent { IsMetric = GlobalSettings.AppSettings.UserAccount.UseMetric });
      // The collection's own change events do not refresh ShowDividerLine, so the binding must be
      // told directly.
      OnPropertyChanged(nameof(ShowDividerLine));

      DisplayPromptToUpdateOthersIfNeeded();
    }

    private void DisplayPromptToUpdateOthersIfNeeded()
    {
      var appSettings = GlobalSettings.AppSettings;

      // The message goes only to accounts that use sharing, were created before the cutoff date,
      // and have not yet been shown it.
      if (appSettings.IsUsingSharing() &&
          appSettings.UserAccount.CreatedOn < new DateTime(2019, 9, 20) &&
          !appSettings.WasPromptedToUpdateForMultipleBottleContents)
      {
        // The flag is set before the message is shown, so later adds skip the message.
        appSettings.WasPromptedToUpdateForMultipleBottleContents = true;
        GlobalServices.NotificationService.DisplayMessage(locale.Notification_MultipleContents_EnsureOtherUsersUpdated_Message,
                                                          locale.Notification_MultipleContents_EnsureOtherUsersUpdated_Caption);
      }
    }

    public Command<Models.BottleFeedingContent> DeleteBottleFeedingContentCommand
    {
      get { return new Command<Models.BottleFeedingContent>(async usage => await DeleteBottleFeedingContent(usage)); }
    }

    private async Task DeleteBottleFeedingContent(Models.BottleFeedingContent usage)
    {
      if (BP_BottleFeedingContents == null)
      {
        return;
      }

      var userResponse = await GlobalServices.NotificationService.DisplayMessageWithPromptAsync(locale.Prompt_DeleteContent_Caption,
                                                                                                locale.Prompt_DeleteContent_Message,
                                                                                                new[] { locale.Prompt_DeleteContent_DeleteButtonLabel, locale.Prompt_DeleteContent_CancelButtonLabel });

      // Only the delete label's text removes the entry; cancel or any other reply leaves the list
      // unchanged.
      if (userResponse == locale.Prompt_DeleteContent_DeleteButtonLabel)
      {
        BP_BottleFeedingContents.Remove(usage);
        // Keeps at least one entry: deleting the only one leaves a single fresh entry, so the
        // count stays at one.
        if (BP_BottleFeedingContents.Count == 0) { BP_BottleFeedingContents.Add(new Models.BottleFeedingContent { IsMetric = GlobalSettings.AppSettings.UserAccount.UseMetric }); }

        OnPropertyChanged(nameof(ShowDividerLine));
      }
    }
  }
}
