/*
 * Defines a campaign shown only to accounts created before the public cut-off, and builds a
 * four-section HTML message. MarketingEngine calls CheckIfValid only for campaigns that have no
 * stored state yet. It calls GenerateMessage each time a stored state is displayed and then copies
 * tap dates onto the sections by SectionNumber.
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
    public class Version10_4Campaign : Contracts.IMarketingCampaign
    {
        /// <summary>
        /// Stored states are looked up by this id, so changing it would leave existing states
        /// unmatched and create a new state on the next processing run.
        /// </summary>
        public static readonly Guid StaticCampaignId = new("C79CED9A-0938-4AB0-B9AF-94382538B641");
        public Guid CampaignId => StaticCampaignId;

        public static readonly DateTime OnlyDisplayIfCreatedOnBefore = new(2024, 12, 25);

        public bool CheckIfValid()
        {
            // Accounts created on or after the cut-off get no state for this campaign, and once a
            // state exists this check is not run again.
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
                Title = Locale_CampainMessages.Version10_4_Title,
                Sections = new ObservableCollection<MessageSection>
                {
                    new()
                    {
                        // The engine tracks taps only for section numbers 1 to 4, each tied to one
                        // of the state's Button1TappedOn to Button4TappedOn fields.
                        SectionNumber = 1,
                        Content = Locale_CampainMessages.Version10_4_Part1_Html,
                        IsContentHtml = true,
                        ButtonType = ButtonTypeEnum.None
                    },
                    new()
                    {
                        SectionNumber = 2,
                        Content = Locale_CampainMessages.Version10_4_Part2_Html,
                        CustomTitle = Locale_Main.MainMenuItemLabel_ContactSupport,
                        IsContentHtml = true,
                        ButtonType = ButtonTypeEnum.None
                    },
                    new()
                    {
                        SectionNumber = 3,
                        Content = Locale_CampainMessages.Version10_4_Part3_Html,
                        IsContentHtml = true,
                        ButtonType = ButtonTypeEnum.ViewUpgrades
                    },
                    new()
                    {
                        SectionNumber = 4,
                        Content = Locale_CampainMessages.Version10_4_Part4_Html,
                        IsContentHtml = true,
                    }
                }
            };
        }
    }
}
