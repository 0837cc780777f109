/*
 * Provides one marketing campaign: a constant id, an eligibility rule that the account was created
 * before a UTC cutoff, and a three-part message. The message text comes from localized resources
 * and is built again on each GenerateMessage call. Neither method changes any shared state.
 */
using System;
using System.Collections.ObjectModel;
using FenraVel.Common.PCL.Common.Services.Marketing.Contracts;
using FenraVel.Common.Services;
using FenraVel.Models.Enums.Marketing;
using FenraVel.Models.Setting.Marketing;
using FenraVel.Resx;
using FenraVel.Resx.Settings.Marketing;

namespace FenraVel.Common.PCL.Common.Services.Marketing.Campaigns
{
    public class Version6_6Campaign : IMarketingCampaign
    {
        /// <summary>
        /// The same id for every instance, since it is static and parsed from a literal.
        /// </summary>
        private static readonly Guid _campaignId = new Guid("30790E41-9B26-427F-B481-26F15ED7D1E4");
        public Guid CampaignId { get { return _campaignId; } }

        public bool CheckIfValid() {
            // Eligibility holds only when the UTC creation time is strictly earlier than the
            // cutoff midnight, so creation at exactly that instant fails.
            if (FenraVel.Common.Services.GlobalSettings.AppSettings.UserAccount.CreatedOn.ToUniversalTime() < new DateTime(2019, 09, 30, 0, 0, 0, DateTimeKind.Utc))
            {
                return true;
            }
            return false;
        }

        public MarketingMessage GenerateMessage() {
            var message = new MarketingMessage {
                Title = Locale_CampainMessages.Version6_6_Title,
                Sections = new ObservableCollection<MessageSection> {
                    new MessageSection {
                        // The three sections carry the explicit numbers 1, 3 and 4. Only the last
                        // two have buttons: email support, then an external link.
                        SectionNumber = 1,
                        Content = Locale_CampainMessages.Version6_6_Part1,
                        ButtonType = ButtonTypeEnum.None
                    },
                   new MessageSection {
                        SectionNumber = 3,
                        Content = Locale_CampainMessages.Version6_6_Part2,
                        CustomTitle = Locale_Main.MainMenuItemLabel_ContactSupport,
                        ButtonType = ButtonTypeEnum.EmailUs
                    },
                    new MessageSection {
                        SectionNumber = 4,
                        Content = Locale_CampainMessages.Version6_6_Part3,
                        ButtonType = ButtonTypeEnum.NavigateToUrl,
                        Url = "https://www.facebook.com/ExampleAppPage",
                        CustomTitle = Locale_CampainMessages.FollowUsOnFacebookButton
                    }
                }
            };
            return message;
        }
    }
}
