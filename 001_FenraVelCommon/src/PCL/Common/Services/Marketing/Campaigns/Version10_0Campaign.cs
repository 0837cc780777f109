/*
 * Supplies one marketing campaign through IMarketingCampaign: a fixed id, an eligibility test on
 * the current account's creation time, and a four-section localized message. CheckIfValid reads
 * the shared AppSettings.UserAccount through the static GlobalSettings import. GenerateMessage
 * reads only resource strings, so neither method depends on the other having run, and neither
 * changes any state.
 */
namespace FenraVel.Common.PCL.Common.Services.Marketing.Campaigns
{
    using FenraVel.Common.PCL.Common.Services.Marketing.Contracts;
    using static FenraVel.Common.Services.GlobalSettings;
    using FenraVel.Models.Setting.Marketing;
    using FenraVel.Resx;
    using FenraVel.Resx.Settings.Marketing;
    using System;

    public class Version10_0Campaign : IMarketingCampaign
    {

        /// <summary>
        /// Public so other code can name this campaign's id without an instance; CampaignId returns
        /// this same value.
        /// </summary>
        public static readonly Guid StaticCampaignId = new Guid("BBE540E7-EF4E-4B72-A079-DF4867407948");
        public Guid CampaignId
        {
            get
            {
                return StaticCampaignId;
            }
        }
        /// <summary>
        /// Kind is Unspecified, and DateTime comparison uses ticks only, so CreatedOn is compared
        /// as stored, with no time-zone conversion.
        /// </summary>
        public static readonly DateTime OnlyDisplayIfCreatedOnBefore = new DateTime(2024, 9, 7, 0, 0, 0);
        /// <summary>
        /// Uses strict less-than, so an account created one second before the cut-off gets true and
        /// one created exactly at it gets false. Needs AppSettings.UserAccount to be non-null.
        /// </summary>
        public bool CheckIfValid()
        {
            
            if (AppSettings.UserAccount.CreatedOn < OnlyDisplayIfCreatedOnBefore)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        public MarketingMessage GenerateMessage()
        {
            // A new message is built on every call, and sections enter the collection in the order
            // written.
            MarketingMessage mess = new MarketingMessage()
            {
                Title = Locale_CampainMessages.Version10_0_Title,
                Sections = new System.Collections.ObjectModel.ObservableCollection<MessageSection>()
                {
                    new MessageSection()
                    {
                        // Only section 2 has the contact-support title and the email button;
                        // section 4 leaves ButtonType at the MessageSection default.
                        SectionNumber = 1,
                        Content = Locale_CampainMessages.Version10_0_Part1_Html,
                        IsContentHtml = true,
                        ButtonType = global::FenraVel.Models.Enums.Marketing.ButtonTypeEnum.None,
                    },
                    new MessageSection()
                    {
                        SectionNumber = 2,
                        Content = Locale_CampainMessages.Version10_0_Part2_Html,
                        CustomTitle = Locale_Main.MainMenuItemLabel_ContactSupport,
                        IsContentHtml = true,
                        ButtonType = global::FenraVel.Models.Enums.Marketing.ButtonTypeEnum.EmailUs,
                    },
                    new MessageSection()
                    {
                        SectionNumber = 3,
                        Content = Locale_CampainMessages.Version10_0_Part3_Html,
                        IsContentHtml = true,
                        ButtonType = global::FenraVel.Models.Enums.Marketing.ButtonTypeEnum.None,
                    },
                    new MessageSection()
                    {
                        SectionNumber = 4,
                        Content = Locale_CampainMessages.Version10_0_Part4_Html,
                        IsContentHtml = true,
                    },
                },
            };

            return mess;
        }
    }
}
