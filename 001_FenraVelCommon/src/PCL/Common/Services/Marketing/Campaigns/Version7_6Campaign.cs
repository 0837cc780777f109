/*
 * Marketing campaign for accounts created before a fixed UTC time. It builds a four-section
 * message: two HTML sections with the view-upgrades button on the second, an email-support
 * section, and a closing plain section. The id is constant, and each GenerateMessage call returns
 * a new object.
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
    public class Version7_6Campaign : IMarketingCampaign
    {
        /// <summary>
        /// Static, so it is shared by all instances, and stable because it is built from a literal.
        /// </summary>
        private static readonly Guid _campaignId = new Guid("C4E8DE9D-21CC-4D4A-9A80-580A3BC4ADA0");
        public Guid CampaignId { get { return _campaignId; } }

        public bool CheckIfValid() {
            // Accounts count as eligible only when their UTC creation time is strictly before the
            // cutoff. Equal or later times return false.
            if (FenraVel.Common.Services.GlobalSettings.AppSettings.UserAccount.CreatedOn.ToUniversalTime() < new DateTime(2020, 09, 09, 0, 0, 0, DateTimeKind.Utc))
            {
                return true;
            }
            return false;
        }

        public MarketingMessage GenerateMessage() {
            var message = new MarketingMessage {
                Title = Locale_CampainMessages.Version7_6_Title,
                Sections = new ObservableCollection<MessageSection> {
                    new MessageSection {
                        // Unlike the section layout in the 7.5 campaign, the upgrades button sits
                        // on section 2 here and section 1 carries no ButtonType. Sections 1 and 4
                        // keep the MessageSection default.
                        SectionNumber = 1,
                        Content = Locale_CampainMessages.Version7_6_Part1_Html,
                        IsContentHtml = true
                    },
                    new MessageSection {
                        SectionNumber = 2,
                        Content = Locale_CampainMessages.Version7_6_Part2_Html,
                        IsContentHtml = true,
                        ButtonType = ButtonTypeEnum.ViewUpgrades
                    },
                    new MessageSection {
                        SectionNumber = 3,
                        Content = Locale_CampainMessages.Version7_6_Part3,
                        CustomTitle = Locale_Main.MainMenuItemLabel_ContactSupport,
                        ButtonType = ButtonTypeEnum.EmailUs
                    },
                    new MessageSection {
                        SectionNumber = 4,
                        Content = Locale_CampainMessages.Version7_6_Part4
                    }
                }
            };
            return message;
        }
    }
}
