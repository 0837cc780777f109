/*
 * Defines two milestone campaigns that become valid once
 * AppSettings.ActivitiesRecordedCountDeprecated exceeds 100 or 500. Each builds a three-section
 * message from its own localized strings. The first two sections are text without buttons, and the
 * third adds a button to a fixed page URL. The two classes share no state beyond the count they
 * both read. A count above 500 makes both report valid at once.
 */
using System;
using System.Collections.ObjectModel;
using FenraVel.Common.PCL.Common.Services.Marketing.Contracts;
using static FenraVel.Common.Services.GlobalSettings;
using FenraVel.Models.Enums.Marketing;
using FenraVel.Models.Setting.Marketing;
using FenraVel.Resx.Settings.Marketing;

namespace FenraVel.Common.PCL.Common.Services.Marketing.Campaigns
{


  /// <summary>
  /// Reports valid after more than 100 recorded activities and exposes a fixed campaign identifier.
  /// </summary>
  public class Recorded100ActivitiesCampaign : IMarketingCampaign
  {
    /// <summary>
    /// Static and readonly, so every instance returns the same identifier.
    /// </summary>
    private static readonly Guid _campaignId = new Guid("4735D66E-54D3-48F7-AB61-64A94A1F057F");
    public Guid CampaignId
    {
      get { return _campaignId; }
    }

    public bool CheckIfValid()
    {
      // The comparison is strict: a count of exactly 100 gives false, and 101 gives true.
      if (AppSettings.ActivitiesRecordedCountDeprecated > 100)
        return true;

      return false;
    }

    public MarketingMessage GenerateMessage()
    {
      var returnExtraPromptRecord = new MarketingMessage
      {
        Title = Locale_CampainMessages.Recorded100Activities_Title,
        Sections = new ObservableCollection<MessageSection>()
        {
            new MessageSection
            {
                // The first two sections set ButtonType None. Only section 3 gets a link button,
                // labelled with the shared follow-us resource string.
                SectionNumber = 1,
                Content = Locale_CampainMessages.Recorded100Activities_Part1,
                ButtonType = ButtonTypeEnum.None
            },
            new MessageSection
            {
                SectionNumber = 2,
                Content = Locale_CampainMessages.Recorded100Activities_Part2,
                ButtonType = ButtonTypeEnum.None
            },
            new MessageSection
            {
                SectionNumber = 3,
                Content = Locale_CampainMessages.Recorded100Activities_Part3,
                ButtonType = ButtonTypeEnum.NavigateToUrl,
                Url = "https://www.facebook.com/ExampleBabyPage",
                CustomTitle = Locale_CampainMessages.FollowUsOnFacebookButton

            }                    
        }
      };

      // A new message is built on each call, independent of whether CheckIfValid is true.
      return returnExtraPromptRecord;
    }
  }

  /// <summary>
  /// Same structure as Recorded100ActivitiesCampaign, with its own identifier, a threshold of 500
  /// and the Recorded500 resource strings.
  /// </summary>
  public class Recorded500ActivitiesCampaign : IMarketingCampaign
  {
        /// <summary>
        /// This identifier differs from the 100 campaign's, so the two campaigns remain distinct
        /// when both are valid.
        /// </summary>
        private static readonly Guid _campaignId = new Guid("34998C3C-D17E-4B76-B4AD-EDA7915D01D7");
    public Guid CampaignId
    {
      get { return _campaignId; }
    }

    public bool CheckIfValid()
    {
      // The comparison is strict: 500 gives false and 501 gives true. Any count that passes here
      // also passes the 100 campaign's check.
      if (AppSettings.ActivitiesRecordedCountDeprecated > 500)
        return true;

      return false;
    }

    public MarketingMessage GenerateMessage()
    {
      var returnExtraPromptRecord = new MarketingMessage
      {
        Title = Locale_CampainMessages.Recorded500Activities_Title,
        Sections = new ObservableCollection<MessageSection>()
        {
            new MessageSection
            {
                // The layout matches the 100 campaign: sections 1 and 2 are text only, and section
                // 3 links out with the shared follow-us label.
                SectionNumber = 1,
                Content = Locale_CampainMessages.Recorded500Activities_Part1,
                ButtonType = ButtonTypeEnum.None
            },
            new MessageSection
            {
                SectionNumber = 2,
                Content = Locale_CampainMessages.Recorded500Activities_Part2,
                ButtonType = ButtonTypeEnum.None
            },
            new MessageSection
            {
                SectionNumber = 3,
                Content = Locale_CampainMessages.Recorded500Activities_Part3,
                ButtonType = ButtonTypeEnum.NavigateToUrl,
                Url = "https://www.facebook.com/ExampleBabyPage",
                CustomTitle = Locale_CampainMessages.FollowUsOnFacebookButton

            }                    
        }
      };

      // A new message is built on each call and reads no shared state.
      return returnExtraPromptRecord;
    }
  }
}
