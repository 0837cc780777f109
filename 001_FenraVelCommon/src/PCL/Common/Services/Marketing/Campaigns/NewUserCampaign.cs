/*
 * Defines a new-user campaign whose CheckIfValid always returns false, so it never reports itself
 * as valid. GenerateMessage still builds a complete four-section message from localized resources.
 * Sections 1 and 2 are HTML with video link buttons from YoutubeLinks. Section 3 is text only.
 * Section 4 links to a fixed external page.
 */
using System;
using System.Collections.ObjectModel;
using FenraVel.Common.PCL.Common.Services.Marketing.Contracts;
using static FenraVel.Common.Services.GlobalConstants;
using FenraVel.Models.Enums.Marketing;
using FenraVel.Models.Setting.Marketing;
using FenraVel.Resx.Settings.Marketing;

namespace FenraVel.Common.PCL.Common.Services.Marketing.Campaigns
{
  internal class NewUserCampaign : IMarketingCampaign
  {
    /// <summary>
    /// Static and readonly, so every instance returns this same identifier from CampaignId.
    /// </summary>
    private static readonly Guid _campaignId = new Guid("DC811302-714D-49B1-9A7D-8AB1D50336A1");
   public Guid CampaignId
    {
       get { return _campaignId; }
    }

    public bool CheckIfValid()
    {
      // The result is constant and depends on no setting or account data.
      return false;
    }

   public MarketingMessage GenerateMessage()
   {
     // Returns a new message on each call and reads no shared state, so calling it is independent
     // of CheckIfValid.
     var returnExtraPromptRecord = new MarketingMessage
     {
       Title = Locale_CampainMessages.NewUserTitle,
       Sections = new ObservableCollection<MessageSection>
                    {
                        new MessageSection
                        {
                            // Only sections 1 and 2 set IsContentHtml. Sections 3 and 4 leave it
                            // at MessageSection's default, and their resource strings carry no
                            // _Html suffix.
                            SectionNumber = 1,
                            Content = Locale_CampainMessages.NewUserPart1_Html,
                            ButtonType = ButtonTypeEnum.NavigateToUrl,
                            Url=YoutubeLinks.Welcome,
                            CustomTitle = Locale_CampainMessages.NewUser_WatchAppOverview_ButtonLabel,
                            IsContentHtml=true,                           
                        },
                        new MessageSection
                        {
                            SectionNumber = 2,
                            Content = Locale_CampainMessages.NewUserPart2_Html,
                            ButtonType = ButtonTypeEnum.NavigateToUrl,
                            Url=YoutubeLinks.GettingStarted,
                            CustomTitle = Locale_CampainMessages.NewUser_WatchGettingStarted_ButtonLabel,
                            IsContentHtml=true                                                       
                        },
                        new MessageSection
                        {
                            SectionNumber = 3,
                            Content = Locale_CampainMessages.NewUserPart3,
                            ButtonType = ButtonTypeEnum.None
                        },
                        new MessageSection
                        {
                            SectionNumber = 4,
                            Content = Locale_CampainMessages.NewUserPart4,
                            ButtonType = ButtonTypeEnum.NavigateToUrl,
                            Url="https://www.facebook.com/ExampleBabyPage",
                            CustomTitle = Locale_CampainMessages.FollowUsOnFacebookButton                           
                        }                      
                  }
     };
     // A fresh message and collection is returned on every call, so callers can change it without
     // affecting later calls.
     return returnExtraPromptRecord;
   }
  }
}
