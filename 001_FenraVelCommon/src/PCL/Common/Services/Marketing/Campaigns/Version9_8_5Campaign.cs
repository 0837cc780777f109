/*
 * Supplies one marketing campaign through IMarketingCampaign: a fixed id, a test on the current
 * account's creation time, and a four-section localized message. CheckIfValid reads the shared
 * AppSettings.UserAccount through the static GlobalSettings import, while GenerateMessage uses
 * only resource strings, so the methods are independent and neither changes state.
 */
namespace FenraVel.Common.PCL.Common.Services.Marketing.Campaigns
{
    using FenraVel.Common.PCL.Common.Services.Marketing.Contracts;
    using static FenraVel.Common.Services.GlobalSettings;
    using FenraVel.Models.Setting.Marketing;
    using FenraVel.Resx;
    using FenraVel.Resx.Settings.Marketing;
    using System;

    public class Version9_8_5Campaign : IMarketingCampaign
    {
        public Guid CampaignId
        {
            get
            {
                return _campaignId;
            }
        }

        /// <summary>
        /// Needs AppSettings.UserAccount to be non-null.
        /// </summary>
        public bool CheckIfValid()
        {            
            // The cut-off has Kind Unspecified and the comparison uses ticks only, so CreatedOn is
            // used as stored. One second before midnight of the cut-off day passes, and midnight
            // itself does not.
            if (AppSettings.UserAccount.CreatedOn < new DateTime(2022, 05, 09))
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
            // A new message is built on every call, and sections are added in the order written.
            MarketingMessage mess = new MarketingMessage()
            {
                Title = Locale_CampainMessages.Version9_8_5_Title,
                Sections = new System.Collections.ObjectModel.ObservableCollection<MessageSection>()
                {
                    new MessageSection()
                    {
                        // All four sections are HTML. Sections 1 and 2 set ButtonType to None
                        // explicitly, only section 3 has the contact-support title and the email
                        // button, and section 4 leaves ButtonType at the MessageSection default.
                        SectionNumber = 1,
                        Content = Locale_CampainMessages.Version9_8_5_Part1_Html,
                        IsContentHtml = true,
                        ButtonType = global::FenraVel.Models.Enums.Marketing.ButtonTypeEnum.None,
                    },
                    new MessageSection()
                    {
                        SectionNumber = 2,
                        Content = Locale_CampainMessages.Version9_8_5_Part2_Html,
                        IsContentHtml = true,

                        ButtonType = global::FenraVel.Models.Enums.Marketing.ButtonTypeEnum.None,
                    },
                    new MessageSection()
                    {
                        SectionNumber = 3,
                        Content = Locale_CampainMessages.Version9_8_5_Part3_Html,
                        CustomTitle = Locale_Main.MainMenuItemLabel_ContactSupport,
                        IsContentHtml = true,
                        ButtonType = global::FenraVel.Models.Enums.Marketing.ButtonTypeEnum.EmailUs,
                    },
                    new MessageSection()
                    {
                        SectionNumber = 4,
                        Content = Locale_CampainMessages.Version9_8_5_Part4_Html,
                        IsContentHtml = true,
                    },
                },
            };

            return mess;
        }

        /// <summary>
        /// This is a static initializer, so the field is set before first use even though it is
        /// declared after the members that read it.
        /// </summary>
        private static readonly Guid _campaignId = new Guid("97DDFA52-285B-4A78-BB45-EC3F02D817C3");
    }
}
