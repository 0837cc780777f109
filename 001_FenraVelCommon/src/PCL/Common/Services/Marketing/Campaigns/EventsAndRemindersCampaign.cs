/*
 * Defines a campaign that MarketingEngine offers only to accounts created before a fixed cut-off,
 * and builds its localized two-section message. The first section is plain text with no button,
 * and the second adds a button that opens an external page under a follow-us title.
 */
using System;
using System.Collections.ObjectModel;
using FenraVel.Common.Services;
using FenraVel.Models.Enums.Marketing;
using FenraVel.Models.Setting.Marketing;
using FenraVel.Resx.Settings.Marketing;

namespace FenraVel.Common.PCL.Common.Services.Marketing.Campaigns
{
    internal class EventsAndRemindersCampaign : Contracts.IMarketingCampaign
    {
        /// <summary>
        /// Stored campaign states are matched to this campaign by this id, so it must stay
        /// unchanged. With a new value, existing states would no longer match and a fresh state
        /// would be created.
        /// </summary>
        private static readonly Guid _campaignId = new("3F5276E9-25D6-4756-A32C-09807F5F1DC9");
        public Guid CampaignId => _campaignId;

        public bool CheckIfValid()
        {
            // The comparison is strict, so an account created exactly at midnight on the cut-off
            // day does not qualify.
            if (GlobalSettings.AppSettings.UserAccount.CreatedOn < new DateTime(2018, 3, 24))
            {
                return true;
            }

            return false;
        }

        public MarketingMessage GenerateMessage()
        {
            return new MarketingMessage
            {
                Title = Locale_CampainMessages.EventsAndRemindersUpdate_Title,
                Sections = new ObservableCollection<MessageSection>
                {
                    new()
                    {
                        SectionNumber = 1,
                        Content = Locale_CampainMessages.EventsAndRemindersUpdate_Part1,
                        ButtonType = ButtonTypeEnum.None
                    },
                    new()
                    {
                        SectionNumber = 2,
                        Content = Locale_CampainMessages.EventsAndRemindersUpdate_Part2,
                        ButtonType = ButtonTypeEnum.NavigateToUrl,
                        Url = "https://www.facebook.com/ExampleBabyApp",
                        CustomTitle = Locale_CampainMessages.FollowUsOnFacebookButton
                    }
                }
            };
        }
    }
}
