/*
 * Holds app-wide values grouped into nested static classes: a colour palette, support and web
 * addresses, navigation page keys, analytics names, glyph strings, icon and image path slots,
 * message keys and video links. Constants are fixed at compile time, while the icon, image and
 * some video entries are plain static fields that stay null until some other code assigns them.
 * Most page and analytics keys come from nameof, so each value equals its field name, and renaming
 * such a field also changes the string that other code matches on.
 */
using System.Collections.Generic;
using FenraVel.Models.Enums.Event;
using FenraVel.Models.Setting;
using static FenraVel.Models.Enums.Event.DaysOfWeek;

namespace FenraVel.Common.Services
{
    public static class GlobalConstants
    {
        /// <summary>
        /// Combines the seven day values with bitwise OR, so a DaysOfWeek equal to this constant
        /// has all seven days set.
        /// </summary>
        public const DaysOfWeek AllDaysOfWeek = Sunday | Monday | Tuesday | Wednesday | Thursday | Friday | Saturday;
        /// <summary>
        /// BrandColorAsHex and SeaBlue hold the same string as the Sea Blue palette entry, but that
        /// entry repeats the literal rather than referencing either constant, so editing one leaves
        /// the others unchanged.
        /// </summary>
        public const string BrandColorAsHex = "#FF0570DE";
        public const string SeaBlue = "#FF0570DE";
        /// <summary>
        /// The Apricot palette entry references this constant, so editing it also changes that
        /// entry's Color.
        /// </summary>
        public const string Apricot = "#FFF28A11";

        #region String Constants

        /// <summary>
        /// Backing field for AvailableColors; it stays null until the first read of that property
        /// builds the list.
        /// </summary>
        private static List<ColorItem> _availableColors;
        /// <summary>
        /// Each palette entry pairs a display name, a Name that drops the space of two-word display
        /// names (Dark Sea becomes DarkSea), an eight-digit Color string, a six-digit ColorDark
        /// string and its ColorEnum value.
        /// </summary>
        public static List<ColorItem> AvailableColors
        {
            // The ?? assignment builds the list on the first read and returns that same List
            // instance on every later read, so an item one caller adds or removes is seen by all
            // later callers; entries keep the order written here.
            get { return _availableColors ?? (_availableColors = new List<ColorItem>{
                new ColorItem{DisplayName="Red", Name="Red", Color="#FFE51400", ColorDark="#af1405", ColorEnum=ColorEnum.Red },
                new ColorItem{DisplayName="Magenta", Name="Magenta", Color="#FFD80073", ColorDark="#b0045d", ColorEnum=ColorEnum.Magenta },
                new ColorItem{DisplayName="Purple", Name="Purple", Color="#FFA200FF", ColorDark="#8106c3", ColorEnum=ColorEnum.Purple },
                new ColorItem{DisplayName="Lavender", Name="Lavender", Color="#FFC497C9", ColorDark="#b27db8", ColorEnum=ColorEnum.Lavender },
                new ColorItem{DisplayName="Pink", Name="Pink", Color="#FFE671B8", ColorDark="#dd57a4", ColorEnum=ColorEnum.Pink },
                new ColorItem{DisplayName="Pearl", Name="Pearl", Color="#FFF4A4BB", ColorDark="#d77795", ColorEnum=ColorEnum.Pearl },
                new ColorItem{DisplayName="Peach", Name="Peach", Color="#FFED9C91", ColorDark="#dd6656", ColorEnum=ColorEnum.Peach },
                new ColorItem{DisplayName="Apricot", Name="Apricot", Color=Apricot, ColorDark="#e47512", ColorEnum=ColorEnum.Apricot },
                new ColorItem{DisplayName="Mango", Name="Mango", Color="#FFF09609", ColorDark="#da7305", ColorEnum=ColorEnum.Mango },
                new ColorItem{DisplayName="Orange", Name="Orange", Color="#FFF5AC3D", ColorDark="#ed8213", ColorEnum=ColorEnum.Orange },
                new ColorItem{DisplayName="Mandarin", Name="Mandarin", Color="#FFF9AF55", ColorDark="#f68a19", ColorEnum=ColorEnum.Mandarin },
                new ColorItem{DisplayName="Lemon", Name="Lemon", Color="#FFF2CD33", ColorDark="#e1af11", ColorEnum=ColorEnum.Lemon },
                new ColorItem{DisplayName="Brown", Name="Brown", Color="#FFA05000", ColorDark="#834104", ColorEnum=ColorEnum.Brown },
                new ColorItem{DisplayName="Green", Name="Green", Color="#FF5BBC1D", ColorDark="#479c14", ColorEnum=ColorEnum.Green },
                new ColorItem{DisplayName="Dark Sea", Name="DarkSea", Color="#FF64AD36", ColorDark="#4b8927", ColorEnum=ColorEnum.DarkSea },
                new ColorItem{DisplayName="Lime", Name="Lime", Color="#FFA2C139", ColorDark="#728b25", ColorEnum=ColorEnum.Lime },
                new ColorItem{DisplayName="Mint", Name="Mint", Color="#FF66CC96", ColorDark="#4cbb84", ColorEnum=ColorEnum.Mint },
                new ColorItem{DisplayName="Sage", Name="Sage", Color="#FF7DAC98", ColorDark="#699885", ColorEnum=ColorEnum.Sage },
                new ColorItem{DisplayName="Teal", Name="Teal", Color="#FF00ABA9", ColorDark="#05807f", ColorEnum=ColorEnum.Teal },
                new ColorItem{DisplayName="Baby Blue", Name="BabyBlue", Color="#FF79BFE2", ColorDark="#57b0d9", ColorEnum=ColorEnum.BabyBlue },
                new ColorItem{DisplayName="Blue", Name="Blue", Color="#FF1BA1E2", ColorDark="#0d7dbc", ColorEnum=ColorEnum.Blue },
                new ColorItem{DisplayName="Sea Blue", Name="SeaBlue", Color="#FF0570DE", ColorDark="#0c60c1", ColorEnum=ColorEnum.SeaBlue },
                new ColorItem{DisplayName="Periwinkle", Name="Periwinkle ", Color="#FF7D95BB", ColorDark="#637a9f", ColorEnum=ColorEnum.Periwinkle },
                new ColorItem{DisplayName="Slate", Name="Slate", Color="#FF7585FF", ColorDark="#5b62f9", ColorEnum=ColorEnum.Slate },
                new ColorItem{DisplayName="Cobalt", Name="Cobalt", Color="#FF6376F2", ColorDark="#454ee6", ColorEnum=ColorEnum.Cobalt },
                new ColorItem{DisplayName="Deep Blue", Name="DeepBlue", Color="#FF5C6EFF", ColorDark="#363cf5", ColorEnum=ColorEnum.DeepBlue },
                new ColorItem{DisplayName="Gray", Name="Gray", Color="#FF4F627F", ColorDark="#3f4d65", ColorEnum=ColorEnum.Gray }
            });
            }
        }

        /// <summary>
        /// ErrorNotificationService sends its support email to this address and starts the subject
        /// with ContactSupportSubject, then appends " - TicketId: " and the first eight characters
        /// of the user id.
        /// </summary>
        public const string SupportEmailAddress = "Care@family-app.example";
        public const string ContactSupportSubject = "DalbeTro Care";
        /// <summary>
        /// A separate subject from ContactSupportSubject; the two share their first word and differ
        /// only in the second.
        /// </summary>
        public const string SendFeedbackSubject = "DalbeTro Feedback";
        /// <summary>
        /// BlogPostRootUrl is the bare site root with no blog segment and no trailing slash, unlike
        /// BlogHomeUrl, so any path joined to it must start with its own slash.
        /// </summary>
        public const string BlogHomeUrl = "https://family-app.example/blog";
        public const string BlogPostRootUrl = "https://family-app.example";
        public const string BreastFeedingTrainingUrl = "https://learning.family-app.example/p/breastfeeding";
        /// <summary>
        /// The follow link has no trailing slash while the review link ends with one, which matters
        /// to any code that appends text to either.
        /// </summary>
        public const string FollowUsOnFacebookLink = "https://social.family-app.example/page";
        public const string ReviewUsOnFacebookLink = "https://social.family-app.example/page/reviews/";
        public const string PrivacyPolicyURL = "https://webpages.family-app.example/webpages/PrivacyPolicy.htm";
        public const string TermsOfServiceURL = "https://webpages.family-app.example/webpages/TOS.htm";

        #endregion

        #region Const Strings

        /// <summary>
        /// A static field rather than a const, so readers get its current value at run time and any
        /// code can reassign it; the value is an HTML line-break tag.
        /// </summary>
        public static string HtmlNewLine = "<br>";

        /// <summary>
        /// A const, so its value is compiled into every assembly that references it; changing it
        /// means rebuilding those assemblies too.
        /// </summary>
        public const string InviteToSendKey = "Invite";

        /// <summary>
        /// Custom numeric format: the comma turns on culture group separators and ".##" keeps at
        /// most two decimals with no forced zeros, so with invariant culture 1234.567 gives
        /// "1,234.57", 0.5 gives ".5" and 0 gives an empty string.
        /// </summary>
        public static string DecimalAmountToStringFormatter = "#,#.##";

        /// <summary>
        /// Navigation page keys held in static, non-readonly fields, so they can be reassigned at
        /// run time; nameof yields only the simple field name and not the nesting path, so a
        /// same-named field in another nested class would give the same key.
        /// </summary>
        public static class Pages
        {
            public static string MainPage = nameof(MainPage);
            public static string SelectFavoriteMenuItemsPage = nameof(SelectFavoriteMenuItemsPage);
            public static string ProductUpgradeOptionsPage = nameof(ProductUpgradeOptionsPage);
            public static string ProFamilyAssignmentPage = nameof(ProFamilyAssignmentPage);

            public static class Settings
            {
                public static class StartUp
                {
                    public static string StartPage = nameof(StartPage);
                    public static string WelcomePage = nameof(WelcomePage);
                    public static string SelectSignInMethodPage = nameof(SelectSignInMethodPage);
                    /// <summary>
                    /// A separate key from SelectSignInMethodPage with its own value, so anything
                    /// registered under one key won't be found under the other.
                    /// </summary>
                    public static string SelectSignInMethodPageAsRoot = nameof(SelectSignInMethodPageAsRoot);
                    public static string RegisterPage = nameof(RegisterPage);
                    public static string CreateFamilyPage = nameof(CreateFamilyPage);
                    public static string CreateChildPage = nameof(CreateChildPage);
                    public static string SelectFirstActivityPage = nameof(SelectFirstActivityPage);
                    public static string ConfigureDemoPage = nameof(ConfigureDemoPage);

                    public static string CreateOrJoinFamilyPage = nameof(CreateOrJoinFamilyPage);
                }

                public static class Main
                {
                    public static string MainSettingsPage = nameof(MainSettingsPage);
                    public static string BackgroundSettingsPage = nameof(BackgroundSettingsPage);
                    public static string ConfigureBackgroundSettingsPage = nameof(ConfigureBackgroundSettingsPage);
                    public static string DeleteProfilePage = nameof(DeleteProfilePage);
                    public static string DeleteProfileAndDataCompletePage = nameof(DeleteProfileAndDataCompletePage);
                }

                public static class Help
                {
                    public static string HelpMainPage = nameof(HelpMainPage);
                    public static string HelpFaqPage = nameof(HelpFaqPage);
                    public static string HelpVideosPage = nameof(HelpVideosPage);
                }

                public static class Sharing
                {
                    public static string JoinExistingFamilyPage = nameof(JoinExistingFamilyPage);
                    public static string DupChildJoinOptionsPage = nameof(DupChildJoinOptionsPage);
                    public static string ManageSharingPage = nameof(ManageSharingPage);
                    public static string InviteMemberPage = nameof(InviteMemberPage);
                    public static string ManageMemberPage = nameof(ManageMemberPage);
                    public static string ManageFamilyPage = nameof(ManageFamilyPage);
                }

                public static class Marketing
                {
                    public static string MarketingMessagesPage = nameof(MarketingMessagesPage);
                    public static string LiveEventsPage = nameof(LiveEventsPage);
                }

                /// <summary>
                /// Distinct from the Pages.Reporting class further down; a reference reaches one or
                /// the other by its nesting path.
                /// </summary>
                public static class Reporting
                {
                    public static string EditReferenceDataReportingGroupPage = nameof(EditReferenceDataReportingGroupPage);
                }

                public static class Tools
                {
                    public static string ToolsMainPage = nameof(ToolsMainPage);
                }

                public static class Migration
                {
                    public static string MigrateUnassignedPumpingToFamilyPage = nameof(MigrateUnassignedPumpingToFamilyPage);
                }
            }

            public static class Health
            {
                public static string HealthMainPage = nameof(HealthMainPage);
                public static string AllergyPage = nameof(AllergyPage);
                public static string DoctorVisitPage = nameof(DoctorVisitPage);
                public static string IllnessPage = nameof(IllnessPage);
                public static string MedicineCabinetPage = nameof(MedicineCabinetPage);
                public static string GrowthPercentilePage = nameof(GrowthPercentilePage);
                public static string ManualVaccinePage = nameof(ManualVaccinePage);
                public static string ManualVitalStatPage = nameof(ManualVitalStatPage);
                public static string MilestonePage = nameof(MilestonePage);
                public static string SupplementPage = nameof(SupplementPage);
            }

            public static class DailyActivity
            {
                /// <summary>
                /// A literal rather than nameof, so the key drops the Page suffix, and renaming
                /// this field leaves the value as it is.
                /// </summary>
                public static string DailyActivityMainPage = "DailyActivityMain";
                public static string BreastFeedingPage = nameof(BreastFeedingPage);
                /// <summary>
                /// A literal with an Add prefix, so the key differs from the field name;
                /// SolidFoodFeedingPage below follows the same pattern.
                /// </summary>
                public static string BottleFeedingPage = "AddBottleFeedingPage";
                public static string DiaperChangePage = nameof(DiaperChangePage);
                public static string PumpingPage = nameof(PumpingPage);
                public static string SolidFoodFeedingPage = "AddSolidFoodFeedingPage";
                public static string SleepingPage = nameof(SleepingPage);
                public static string TummyTimePage = nameof(TummyTimePage);
                public static string CryingPage = nameof(CryingPage);
                public static string AllFeedingsHistoryPage = nameof(AllFeedingsHistoryPage);
            }

            public static class BabyCare
            {
                /// <summary>
                /// Like DailyActivityMainPage, a literal without the Page suffix rather than the
                /// field name.
                /// </summary>
                public static string BabyCareMainPage = "BabyCareMain";
                public static string BathTimePage = nameof(BathTimePage);
                public static string MassagePage = nameof(MassagePage);
                public static string NailClippingPage = nameof(NailClippingPage);
                public static string PlaytimePage = nameof(PlaytimePage);
                public static string OralCarePage = nameof(OralCarePage);
                public static string OutdoorPage = nameof(OutdoorPage);
                public static string ReadingPage = nameof(ReadingPage);
            }

            public static class Reporting
            {
                public static string ReportingMainPage = nameof(ReportingMainPage);
                public static string ActivitySummaryPage = nameof(ActivitySummaryPage);
                public static string ActivityDetailPage = nameof(ActivityDetailPage);
                public static string GrowthPage = nameof(GrowthPage);
                public static string VaccinesPage = nameof(VaccinesPage);
                public static string ExportActivityDataPage = nameof(ExportActivityDataPage);
                public static string PediatricianReportPage = nameof(PediatricianReportPage);
                public static string MilestoneReportPage = nameof(MilestoneReportPage);
                public static string ActivityStatsPage = nameof(ActivityStatsPage);
            }

            public static class Events
            {
                public static string ManageEventsPage = nameof(ManageEventsPage);
                public static string AddEditEventPage = nameof(AddEditEventPage);
                public static string EventDetailsPage = nameof(EventDetailsPage);
                public static string EditReminderPage = nameof(EditReminderPage);
            }

            public static class MilkBank
            {
                public static string MilkBankMainPage = nameof(MilkBankMainPage);
                public static string MilkBankSettingsPage = nameof(MilkBankSettingsPage);
                public static string MilkBankGoalPage = nameof(MilkBankGoalPage);
                public static string MilkBankDepositPage = nameof(MilkBankDepositPage);
                public static string MilkBankTransferPage = nameof(MilkBankTransferPage);
                public static string MilkBankTransferHistoryPage = nameof(MilkBankTransferHistoryPage);
                public static string MilkBankWithdrawalPage = nameof(MilkBankWithdrawalPage);
                public static string MilkBankWithdrawalHistoryPage = nameof(MilkBankWithdrawalHistoryPage);
                public static string MilkBankViewSelectInventoryPage = nameof(MilkBankViewSelectInventoryPage);
                public static string MilkBankTransferNewInventoryDetailsPage = nameof(MilkBankTransferNewInventoryDetailsPage);
            }
        }

        /// <summary>
        /// The first two values equal their field names, while the OnBoarding values are phrases
        /// with spaces and a hyphen that can't be derived from their identifiers.
        /// </summary>
        public static class AnalyticDetails
        {
            public const string AttributionMethod = nameof(AttributionMethod);
            public const string FirstActivityRecorded = nameof(FirstActivityRecorded);

            public static class OnBoarding
            {
                public const string ChildCreated = "Child Created";
                public const string UserSignedInNew = "User Signed In - New";
            }
        }

        /// <summary>
        /// Analytics event names as consts; most use nameof, so renaming a field changes the event
        /// name string as well.
        /// </summary>
        public static class AnalyticEvents
        {
            public const string Attribution = nameof(Attribution);
            public const string Blog = nameof(Blog);
            public const string Training = nameof(Training);
            /// <summary>
            /// A literal with a lower-case b, while OnBoardingDetail keeps the capital B of its
            /// field name, so the two names differ in casing.
            /// </summary>
            public const string OnBoarding = "Onboarding";
            public const string OnBoardingDetail = nameof(OnBoardingDetail);
            public const string PageNavigation = nameof(PageNavigation);
            public const string EventReminders = nameof(EventReminders);
            public const string ReviewAndFeedback = nameof(ReviewAndFeedback);
            public const string InAppPurchase = nameof(InAppPurchase);
            public const string InAppPurchaseDetail = nameof(InAppPurchaseDetail);
            public const string Marketing = nameof(Marketing);
            public const string MarketingMessage = nameof(MarketingMessage);
            public const string MarketingBlog = nameof(MarketingBlog);
            public const string LiveEvent = nameof(LiveEvent);
            public const string Activity = nameof(Activity);
            public const string Reporting = nameof(Reporting);
            public const string Export = nameof(Export);
            public const string JoinFamily = nameof(JoinFamily);
            public const string BackgroundSettings = nameof(BackgroundSettings);
            public const string NightModeSettings = nameof(NightModeSettings);
            /// <summary>
            /// The same identifier exists in FontAwesomeGlyphsString with an unrelated value; the
            /// enclosing class decides which one a reference gets.
            /// </summary>
            public const string StatsAndTrends = nameof(StatsAndTrends);
            public const string UpgradeAd = nameof(UpgradeAd);
            public const string Retention = nameof(Retention);

            public const string LongRunningTask = nameof(LongRunningTask);

            public const string ErrorSyncing = nameof(ErrorSyncing);
            public const string ErrorKnown = nameof(ErrorKnown);
            public const string Notification = nameof(Notification);
            public const string Lifecycle = nameof(Lifecycle);

            /// <summary>
            /// A string constant only, separate from the GlobalServices.MarketplaceService property
            /// that has the same name.
            /// </summary>
            public const string MarketplaceService = nameof(MarketplaceService);
            public const string ErrorUpgrading = nameof(ErrorUpgrading);
            public const string ErrorPurchaseAddOnsVM = nameof(ErrorPurchaseAddOnsVM);
            public const string ErrorPurchaseLevelManager = nameof(ErrorPurchaseLevelManager);
            public const string DeviceSettings = nameof(DeviceSettings);

            public const string ShareInvite = nameof(ShareInvite);
        }

        /// <summary>
        /// Property keys attached to analytics events; PageName's value equals its field name
        /// through nameof.
        /// </summary>
        public static class AnalyticProperties
        {
            public const string PageName = nameof(PageName);
        }
        #endregion

        #region FontAwesomeGlyphs

        public static class FontAwesomeGlyphsString
        {
            public const string BottleFeeding = "\uE013";
            public const string BreastFeeding = "\uE014";
            public const string Crying = "\uE035";
            public const string DiaperChange = "\uE017";
            public const string Pumping = "\uE00E";
            public const string Sleeping = "\uE025";
            public const string SolidFoodFeeding = "\uE034";
            public const string TummyTime = "\uE00C";

            public const string AllFeedings = "\uE03C";

            public const string BabyCareAll = "\uE012";
            public const string BathTime = "\uE023";
            public const string Massage = "\uE00F";
            public const string NailClipping = "\uE02D";
            public const string OralCare = "\uE011";
            public const string Outdoor = "\uE030";
            public const string Playtime = "\uE03A";
            public const string Reading = "\uE01E";

            public const string Allergy = "\uE01F";
            public const string DoctorVisit = "\uE016";
            public const string Growth = "\uE01B";
            public const string HealthAll = "\uE02B";
            public const string Illness = "\uE01D";
            public const string MedicineCabinet = "\uE00B";
            public const string Milestones = "\uE026";
            public const string Supplement = "\uE010";
            public const string Vaccine = "\uE019";

            public const string ReportingAll = "\uE027";
            public const string PediatricianReport = "\uE018";
            public const string MilestoneReport = "\uE022";
            /// <summary>
            /// Same identifier as AnalyticEvents.StatsAndTrends but an unrelated value: this one is
            /// a glyph character, that one an event name.
            /// </summary>
            public const string StatsAndTrends = "\uE02C";
            public const string ActivitySummary = "\uE029";
            public const string ActivityDetail = "\uE02A";
            public const string MilkBank = "\uE02F";
            public const string EventReminders = "\uE02E";
            public const string LiveEvents = "\uE042";
            public const string Blog = "\uE03D";
            public const string Learn = "\uE03E";
            public const string Sharing = "\uE03F";
        }
        #endregion

        #region Icon Paths

        /// <summary>
        /// Every field in these classes is a static string with no initializer, so it reads as null
        /// until some code assigns a path to it.
        /// </summary>
        public static class IconPaths
        {
            public static string Notes;
            public static string NotesLight;
            public static string Favorites;
            public static string AlarmClock;
            public static string PopupCloseButton;
            public static string PopupCloseButtonGrey;
            public static string Info;

            public static class Authentication
            {
                public static string Facebook;
                public static string Google;
                public static string Apple;
            }

            public static class BabyCare
            {
                public static string AllBabyCare;
                public static string BathTime;
                public static string Massage;
                public static string NailClipping;
                public static string Playtime;
                public static string OralCare;
                public static string Outdoor;
                public static string Reading;
            }

            public static class DailyActivities
            {
                public static string AllFeedings;
                public static string BottleFeeding;
                public static string SolidFoodFeeding;
                public static string DiaperChange;
                public static string BreastFeeding;
                public static string Pumping;
                public static string Sleeping;
                public static string TummyTime;
                public static string Crying;
            }

            /// <summary>
            /// Condition, Thermometer and Medicine have no matching key in Pages.Health; they are
            /// icon slots only.
            /// </summary>
            public static class Health
            {
                public static string AllHealth;
                public static string DoctorVisit;
                public static string Illness;
                public static string Allergy;
                public static string MedicineCabinet;
                public static string Condition;
                public static string Thermometer;
                public static string Medicine;
                public static string Milestone;
                public static string Supplement;
            }

            /// <summary>
            /// These icon slots are separate from the Images fields, so setting Logo here does not
            /// fill Images and the reverse.
            /// </summary>
            public static class Marketing
            {
                public static string UpgradeToPro;
                public static string TrialExpired;
                public static string HandWithHeart;
                public static string StorkWithBaby;
                public static string Feedback;
                public static string UpgradeLock;
                public static string Award;
                public static string ThumbUpWithHeart;
                public static string SmilingSun;
                public static string SmileyWithHeartsInColors;
                public static string Faq;
                public static string TapIndicator;
                public static string Blog;
                public static string LiveEvent;
                public static string Logo;
            }

            public static class Reporting
            {
                public static string AllReporting;
                public static string ActivitySummary;
                public static string ActivityDetail;
                public static string Growth;
                public static string Vaccines;
                public static string MilestoneReport;
                public static string PediatricianReport;
                public static string StatsAndTrends;
                public static string Export;
            }

            public static class Settings
            {
                public static string Learn;
                public static string MilkBank;
                public static string ManageSharing;
                public static string EventReminder;
                /// <summary>
                /// Three independent fields; assigning EventReminder fills neither the active nor
                /// the inactive variant.
                /// </summary>
                public static string EventReminderInactive;
                public static string EventReminderActive;
            }

            public static class TabIcons
            {
                /// <summary>
                /// Separate from IconPaths.Favorites, so each field has to be assigned on its own.
                /// </summary>
                public static string Favorites;
            }
        }

        #endregion

        #region Images

        /// <summary>
        /// The logo path is a static field with no initializer and reads as null until assigned.
        /// </summary>
        public static class Images
        {
            public static string DalbeTroLogo;

        }
        #endregion

        #region Messages
        /// <summary>
        /// Senders and receivers match on the exact string, so both should use these constants;
        /// only PoliciesAcceptedMessageKey has a value equal to its field name, and the others drop
        /// the MessageKey or Key suffix.
        /// </summary>
        public static class Messenger
        {
            public const string PoliciesAcceptedMessageKey = "PoliciesAcceptedMessageKey";

            /// <summary>
            /// The value says AddNew and Data where the field name says AddEdit, so a search for
            /// uses written as literals must look for the value.
            /// </summary>
            public const string CloseAddEditReferenceItemMessageKey = "CloseAddNewReferenceDataItem";
            public const string CloseViewEditActivityMessageKey = "CloseViewEditActivity";
            public const string CloseActivateChildWindowMessageKey = "CloseActivateChildWindow";
            public const string CloseEditChildWindowKey = "CloseEditChildWindow";
            public const string CloseEditUserFamilyWindowKey = "CloseEditUserFamilyWindow";
        }
        #endregion

        #region Youtube Links
        /// <summary>
        /// Welcome and GettingStarted are static fields with no initializer, null until assigned,
        /// while Demo and Security are const verbatim strings fixed at compile time.
        /// </summary>
        public static class YoutubeLinks
        {
            public static string Welcome;
            public const string Demo = @"https://youtu.be/C_SxxIl3NNc";
            public const string Security = @"https://youtu.be/oCW_8YXCppg";
            public static string GettingStarted;
        }
        #endregion
    }
}
