/*
 * Marketing campaign limited to accounts created before a UTC cutoff. Its four-section message
 * mixes HTML content with plain text. The first section offers the view-upgrades action and the
 * third offers email support. The methods share no state and build the message again on every
 * call.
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
    public class Version7_5Campaign : IMarketingCampaign
    {
        /// <summary>
        /// Static and parsed from a literal, so the id is the same for all instances and every run.
        /// </summary>
        private static readonly Guid _campaignId = new Guid("BE49B7EE-A3DF-465B-BE53-920C1389820F");
        public Guid CampaignId { get { return _campaignId; } }

        public bool CheckIfValid() {
            // The account time is converted to UTC before the strict comparison, so a creation
            // time equal to the cutoff gives false.
            if (FenraVel.Common.Services.GlobalSettings.AppSettings.UserAccount.CreatedOn.ToUniversalTime() < new DateTime(2020, 08, 18, 0, 0, 0, DateTimeKind.Utc))
            {
                return true;
            }
            return false;
        }

        public MarketingMessage GenerateMessage() {
            var message = new MarketingMessage {
                Title = Locale_CampainMessages.Version7_5_Title,
                Sections = new ObservableCollection<MessageSection> {
                    new MessageSection {
                        // Sections 1 and 2 are marked as HTML. Sections 2 and 4 never set
                        // ButtonType, so they keep whatever default MessageSection has. This
                        // message has no external-link section.
                        SectionNumber = 1,
                        Content = Locale_CampainMessages.Version7_5_Part1_Html,
                        ButtonType = ButtonTypeEnum.ViewUpgrades,
                        IsContentHtml = true
                    },
                    new MessageSection {
                        SectionNumber = 2,
                        Content = Locale_CampainMessages.Version7_5_Part2_Html,
                        IsContentHtml = true
                    },
                    new MessageSection {
                        SectionNumber = 3,
                        Content = Locale_CampainMessages.Version7_5_Part3,
                        CustomTitle = Locale_Main.MainMenuItemLabel_ContactSupport,
                        ButtonType = ButtonTypeEnum.EmailUs
                    },
                    new MessageSection {
                        SectionNumber = 4,
                        Content = Locale_CampainMessages.Version7_5_Part4
                    }
                }
            };
            return message;
        }
    }
}
