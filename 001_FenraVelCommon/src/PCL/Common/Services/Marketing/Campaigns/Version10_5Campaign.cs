/*
 * Defines a campaign for accounts created before its cut-off, with a three-section HTML message
 * whose first section carries the upgrades button. MarketingEngine creates one state for it when
 * CheckIfValid passes, and rebuilds the message from GenerateMessage whenever that state is shown.
 */
using System;
using System.Collections.ObjectModel;
using FenraVel.Common.Services;
using FenraVel.Models.Enums.Marketing;
using FenraVel.Models.Setting.Marketing;
using FenraVel.Resx;
using FenraVel.Resx.Settings.Marketing;

namespace FenraVel.Common.PCL.Common.Services.Marketing.Campaigns
{
    public class Version10_5Campaign : Contracts.IMarketingCampaign
    {
        /// <summary>
        /// This id must differ from every other campaign's id. The engine takes the first campaign
        /// matching a state's id, and it skips state creation for any campaign whose id already has
        /// a state.
        /// </summary>
        public static readonly Guid StaticCampaignId = new("AC215FCF-5D30-4FBD-81B7-255EF137A7E1");
        public Guid CampaignId => StaticCampaignId;

        public static readonly DateTime OnlyDisplayIfCreatedOnBefore = new(2025, 3, 22);

        public bool CheckIfValid()
        {
            if (GlobalSettings.AppSettings.UserAccount.CreatedOn < OnlyDisplayIfCreatedOnBefore)
            {
                return true;
            }

            return false;
        }

        public MarketingMessage GenerateMessage()
        {
            return new MarketingMessage
            {
                Title = Locale_CampainMessages.Version10_5_Title,
                Sections = new ObservableCollection<MessageSection>
                {
                    new()
                    {
                        // Tap dates for this section are stored in Button1TappedOn, and section 3
                        // likewise maps to Button3TappedOn.
                        SectionNumber = 1,
                        Content = Locale_CampainMessages.Version10_5_Part1_Html,
                        IsContentHtml = true,
                        ButtonType = ButtonTypeEnum.ViewUpgrades
                    },
                    new()
                    {
                        SectionNumber = 2,
                        Content = Locale_CampainMessages.Version10_5_Part2_Html,
                        CustomTitle = Locale_Main.MainMenuItemLabel_ContactSupport,
                        IsContentHtml = true,
                        ButtonType = ButtonTypeEnum.None
                    },
                    new()
                    {
                        SectionNumber = 3,
                        Content = Locale_CampainMessages.Version10_5_Part3_Html,
                        IsContentHtml = true
                    }
                }
            };
        }
    }
}
