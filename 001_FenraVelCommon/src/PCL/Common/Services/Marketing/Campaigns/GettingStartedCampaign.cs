/*
 * Defines a welcome campaign that reports itself valid only within one day of the user account's
 * creation time. When asked, it builds a four-section message. The message takes its title, text
 * and button labels from localized resources and its two video links from YoutubeLinks. The
 * validity check reads the shared AppSettings user account, so that account must be loaded before
 * CheckIfValid is called. GenerateMessage reads no state and returns a new message on each call.
 */
using System;
using System.Collections.ObjectModel;
using FenraVel.Common.PCL.Common.Services.Marketing.Contracts;
using static FenraVel.Common.Services.GlobalSettings;
using static FenraVel.Common.Services.GlobalConstants;
using FenraVel.Models.Enums.Marketing;
using FenraVel.Models.Setting.Marketing;
using FenraVel.Resx.Settings.Marketing;

namespace FenraVel.Common.PCL.Common.Services.Marketing.Campaigns
{
  internal class GettingStartedCampaign : IMarketingCampaign
  {
    /// <summary>
    /// Static and readonly, so every instance reports the same fixed identifier through CampaignId.
    /// </summary>
    private static readonly Guid _campaignId = new Guid("BF4D1895-7103-4943-9911-5335EB567BA9");
    public Guid CampaignId
    {
      get { return _campaignId; }
    }

    public bool CheckIfValid()
    {
      // Math.Abs makes the check work both ways. A CreatedOn 0.5 days before or after now gives
      // true, and a gap of 1.0 day or more gives false. CreatedOn is compared with local
      // DateTime.Now, not UTC.
      if (
        Math.Abs((AppSettings.UserAccount.CreatedOn - DateTime.Now).TotalDays) < 1)
        return true;

      return false;
    }

    public MarketingMessage GenerateMessage()
    {
      var returnExtraPromptRecord = new MarketingMessage
      {
        Title = Locale_CampainMessages.GettingStartedTitle,
        Sections = new ObservableCollection<MessageSection>
                    {
                        new MessageSection
                        {
                            // Sections 1 and 2 carry video link buttons. Section 2 sets no
                            // Content, so only its button and label appear. Section 4 sets neither
                            // ButtonType nor IsContentHtml, so it keeps MessageSection's defaults.
                            SectionNumber = 1,
                            Content = Locale_CampainMessages.GettingStartedPart1_Html,
                            ButtonType = ButtonTypeEnum.NavigateToUrl,
                            Url = YoutubeLinks.Welcome,
                            CustomTitle = Locale_CampainMessages.GettingStarted_WatchAppOverview_ButtonLabel,
                            IsContentHtml = true
                        },
                        new MessageSection
                        {
                            SectionNumber = 2,
                            ButtonType = ButtonTypeEnum.NavigateToUrl,
                            Url = YoutubeLinks.GettingStarted,
                            CustomTitle = Locale_CampainMessages.GettingStarted_WatchGettingStarted_ButtonLabel,
							IsContentHtml = true
                        },
						new MessageSection
						{
							SectionNumber = 3,
							Content=Locale_CampainMessages.GettingStartedPart3,
                            ButtonType = ButtonTypeEnum.None,
                            IsContentHtml = true
						},
                        new MessageSection
                        {
                            SectionNumber = 4,
                            Content = Locale_CampainMessages.GettingStartedPart4
                        }
              }
      };
      // A fresh message and section collection is returned on every call, so callers can change it
      // without affecting later calls.
      return returnExtraPromptRecord;
    }
  }
}
