/*
 * Marketing campaign limited to accounts created before a UTC cutoff. It builds a four-section
 * message from localized strings: two HTML sections, the second with a view-upgrades button, then
 * email support, then closing text. Calls need no order, and the only state read is the global
 * user account.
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
    public class Version7_9Campaign : IMarketingCampaign
    {
        /// <summary>
        /// A static literal id, so it is the same for every instance and across runs.
        /// </summary>
        private static readonly Guid _campaignId = new Guid("D184445F-F911-4A91-8FD2-E6A6A590D9B4");
        public Guid CampaignId { get { return _campaignId; } }

        public bool CheckIfValid() {
            // Converting CreatedOn to UTC makes the test independent of how the timestamp was
            // stored. Creation exactly at the cutoff is not eligible.
            if (FenraVel.Common.Services.GlobalSettings.AppSettings.UserAccount.CreatedOn.ToUniversalTime() < new DateTime(2020, 11, 05, 0, 0, 0, DateTimeKind.Utc))
            {
                return true;
            }
            return false;
        }

        public MarketingMessage GenerateMessage() {
            var message = new MarketingMessage {
                Title = Locale_CampainMessages.Version7_9_Title,
                Sections = new ObservableCollection<MessageSection> {
                    new MessageSection {
                        // Only sections 1 and 2 set IsContentHtml. Sections 1 and 4 leave
                        // ButtonType at its default, and section 4 is plain text.
                        SectionNumber = 1,
                        Content = Locale_CampainMessages.Version7_9_Part1_Html,
                        IsContentHtml = true
                    },
                    new MessageSection {
                        SectionNumber = 2,
                        Content = Locale_CampainMessages.Version7_9_Part2_Html,
                        IsContentHtml = true,
                        ButtonType = ButtonTypeEnum.ViewUpgrades
                    },
                    new MessageSection {
                        SectionNumber = 3,
                        Content = Locale_CampainMessages.Version7_9_Part3,
                        CustomTitle = Locale_Main.MainMenuItemLabel_ContactSupport,
                        ButtonType = ButtonTypeEnum.EmailUs
                    },
                    new MessageSection {
                        SectionNumber = 4,
                        Content = Locale_CampainMessages.Version7_9_Part4
                    }
                }
            };
            return message;
        }
    }
}
