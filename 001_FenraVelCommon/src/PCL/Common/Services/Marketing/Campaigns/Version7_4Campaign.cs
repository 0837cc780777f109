/*
 * Marketing campaign with a fixed id, shown to accounts created before a UTC cutoff. Its message
 * starts with an HTML-formatted section, followed by email-support and external-link sections.
 * Each call builds a fresh message from localized resources, and the methods share no mutable
 * state.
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
    public class Version7_4Campaign : IMarketingCampaign
    {
        /// <summary>
        /// A static literal id, shared by all instances and stable across runs.
        /// </summary>
        private static readonly Guid _campaignId = new Guid("A173E778-F2A0-4A06-B6AC-6C5763493E3D");
        public Guid CampaignId { get { return _campaignId; } }

        public bool CheckIfValid() {
            // CreatedOn is compared in UTC. A creation time exactly at midnight UTC of the cutoff
            // day is not eligible, while one created the moment before is.
            if (FenraVel.Common.Services.GlobalSettings.AppSettings.UserAccount.CreatedOn.ToUniversalTime() < new DateTime(2020, 06, 10, 0, 0, 0, DateTimeKind.Utc))
            {
                return true;
            }
            return false;
        }

        public MarketingMessage GenerateMessage() {
            var message = new MarketingMessage {
                Title = Locale_CampainMessages.Version7_4_Title,
                Sections = new ObservableCollection<MessageSection> {
                    new MessageSection {
                        // Only this first section sets IsContentHtml, so its resource string is
                        // marked as HTML. The other two sections leave the flag unset.
                        SectionNumber = 1,
                        Content = Locale_CampainMessages.Version7_4_Part1_Html,
                        ButtonType = ButtonTypeEnum.None,
                        IsContentHtml = true
                    },
                   new MessageSection {
                        SectionNumber = 2,
                        Content = Locale_CampainMessages.Version7_4_Part2,
                        CustomTitle = Locale_Main.MainMenuItemLabel_ContactSupport,
                        ButtonType = ButtonTypeEnum.EmailUs
                    },
                    new MessageSection {
                        SectionNumber = 3,
                        Content = Locale_CampainMessages.Version7_4_Part3,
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
