/*
 * Builds, once per locator, the catalogue of every menu entry the app can offer: daily activities,
 * health records, baby care, event management, reports, tools, marketing links and sharing. Each
 * entry ties a localized label to a page key, a category (MenuItemType), an id from
 * ValidMenuItems, icon and glyph data, a numeric Rank and, for most entries, a MenuItemAction
 * delegate. Most of these actions set one of this locator's view model properties to null, so they
 * work on state the rest of ViewModelLocator shares. The ActivityStats action also reads global
 * settings and analytics so it can preset its report. The list is built on the first call, and
 * that same list object is returned on every later call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using FenraVel.Common.Services;
using FenraVel.Contracts.Services;
using FenraVel.Models.Enums;
using FenraVel.Models.Setting;
using MenuItem = FenraVel.Models.Setting.MenuItem;

namespace FenraVel.ViewModels
{
    public partial class ViewModelLocator : INotifyPropertyChanged
    {
        /// <summary>
        /// Returns the cached catalogue if it exists; otherwise it fills _allAvailableMenuItems in
        /// a fixed order and returns it. Every caller gets the same List instance, so a caller that
        /// adds, removes or reorders entries changes what all later callers see. Copy the list
        /// before changing it for local use. Entries stay in the order of the Add calls below. Rank
        /// is only stored on each entry; this method never sorts by it.
        /// </summary>
        public List<MenuItem> GetAllAvailableMenuItems()
        {
            // After the first build the field is non-null, so later calls skip all construction
            // and get back the same entries and delegate instances. DisplayName values are read
            // from the resource class once, at build time, and stored as strings. A later change
            // in those resource values therefore does not update entries already in the cache.
            if (_allAvailableMenuItems != null)
                return _allAvailableMenuItems;

            // The field gets an empty list first and is then filled entry by entry. The order of
            // the Add calls is the order callers receive, regardless of Rank.
            _allAvailableMenuItems = new List<MenuItem>();

            #region Daily Activities

            // Breast feeding is a Child activity whose records use the
            // Models.DailyActivity.BreastFeeding type. It shows an image, can have events and has
            // rank 101. The daily activities run from 101 to 109 in steps of one, so unlike the
            // later regions each one has its own rank.
            _allAvailableMenuItems.Add(new MenuItem
            {
                DisplayName = Resx.Settings.MenuItems.Locale_MenuItems.DailyActivity_Breast_Feeding,
                GoToPage = GlobalConstants.Pages.DailyActivity.BreastFeedingPage,
                MenuItemType = MenuItemTypes.DailyActivity,
                MenuItemId = Contracts.Services.Stores.ApplicationSettings.ValidMenuItems.BreastFeeding,
                MenuItemAction = delegate
                {
                    // The anonymous method captures this locator, so it clears the
                    // BreastFeedingViewModel property of the instance that built the list. It
                    // changes no other state.
                    BreastFeedingViewModel = null;
                },
                ActivityType = ActivityType.Child,
                TypeOfActivity = typeof(Models.DailyActivity.BreastFeeding),
                DisplayImage = GlobalConstants.IconPaths.DailyActivities.BreastFeeding,
                DisplayGlyph = "\uE014",
                ShowDisplayImage = true,
                CanHaveEvent = true,
                Rank = 101
            });

            // Bottle feeding has the same shape as breast feeding, with its own page, id, model
            // type, icon and rank 102.
            _allAvailableMenuItems.Add(new MenuItem
            {
                DisplayName = Resx.Settings.MenuItems.Locale_MenuItems.DailyActivity_Bottle_Feeding,
                GoToPage = GlobalConstants.Pages.DailyActivity.BottleFeedingPage,
                MenuItemType = MenuItemTypes.DailyActivity,
                MenuItemId = Contracts.Services.Stores.ApplicationSettings.ValidMenuItems.BottleFeeding,
                MenuItemAction = delegate
                {
                    // Clears only BottleFeedingViewModel on the locator that created this entry.
                    BottleFeedingViewModel = null;
                },
                ActivityType = ActivityType.Child,
                TypeOfActivity = typeof(Models.DailyActivity.BottleFeeding),
                DisplayImage = GlobalConstants.IconPaths.DailyActivities.BottleFeeding,
                DisplayGlyph = "\uE013",
                ShowDisplayImage = true,
                CanHaveEvent = true,
                Rank = 102
            });

            // The id here is ValidMenuItems.Diaper, while the page, model type and icon all use
            // the DiaperChange name. Code that looks entries up by id must use the shorter name.
            _allAvailableMenuItems.Add(new MenuItem
            {
                DisplayName = Resx.Settings.MenuItems.Locale_MenuItems.DailyActivity_Diaper_Change,
                GoToPage = GlobalConstants.Pages.DailyActivity.DiaperChangePage,
                MenuItemType = MenuItemTypes.DailyActivity,
                MenuItemId = Contracts.Services.Stores.ApplicationSettings.ValidMenuItems.Diaper,
                MenuItemAction = delegate
                {
                    // Clears DiaperChangeViewModel; nothing else is reset.
                    DiaperChangeViewModel = null;
                },
                ActivityType = ActivityType.Child,
                TypeOfActivity = typeof(Models.DailyActivity.DiaperChange),
                DisplayImage = GlobalConstants.IconPaths.DailyActivities.DiaperChange,
                DisplayGlyph = "\uE017",
                ShowDisplayImage = true,
                CanHaveEvent = true,
                Rank = 103
            });

            // Pumping is a Family activity type instead of Child, unlike the other daily
            // activities apart from AllFeedings.
            _allAvailableMenuItems.Add(new MenuItem
            {
                DisplayName = Resx.Settings.MenuItems.Locale_MenuItems.DailyActivity_Pumping,
                GoToPage = GlobalConstants.Pages.DailyActivity.PumpingPage,
                MenuItemType = MenuItemTypes.DailyActivity,
                MenuItemId = Contracts.Services.Stores.ApplicationSettings.ValidMenuItems.Pumping,
                MenuItemAction = delegate
                {
                    // The action is the same as on the Child entries: it clears PumpingViewModel.
                    // The only difference from its neighbours is ActivityType.
                    PumpingViewModel = null;
                },
                ActivityType = ActivityType.Family,
                TypeOfActivity = typeof(Models.DailyActivity.Pumping),
                DisplayImage = GlobalConstants.IconPaths.DailyActivities.Pumping,
                DisplayGlyph = "\uE00E",
                ShowDisplayImage = true,
                CanHaveEvent = true,
                Rank = 104
            });

            // Solid food feeding is a Child activity with rank 105. Its MenuItemId is wrapped over
            // two lines but follows the same pattern as the other entries.
            _allAvailableMenuItems.Add(new MenuItem
            {
                DisplayName = Resx.Settings.MenuItems.Locale_MenuItems.DailyActivity_Solid_Food_Feeding,
                GoToPage = GlobalConstants.Pages.DailyActivity.SolidFoodFeedingPage,
                MenuItemType = MenuItemTypes.DailyActivity,
                MenuItemId =
                    Contracts.Services.Stores.ApplicationSettings.ValidMenuItems.SolidFoodFeeding,
                MenuItemAction = delegate
                {
                    // Clears SolidFoodFeedingViewModel on this locator.
                    SolidFoodFeedingViewModel = null;
                },
                ActivityType = ActivityType.Child,
                TypeOfActivity = typeof(Models.DailyActivity.SolidFoodFeeding),
                DisplayImage = GlobalConstants.IconPaths.DailyActivities.SolidFoodFeeding,
                DisplayGlyph = "\uE034",
                ShowDisplayImage = true,
                CanHaveEvent = true,
                Rank = 105
            });

            // Sleeping is a Child activity with rank 106 and can have events.
            _allAvailableMenuItems.Add(new MenuItem
            {
                DisplayName = Resx.Settings.MenuItems.Locale_MenuItems.DailyActivity_Sleeping,
                GoToPage = GlobalConstants.Pages.DailyActivity.SleepingPage,
                MenuItemType = MenuItemTypes.DailyActivity,
                MenuItemId = Contracts.Services.Stores.ApplicationSettings.ValidMenuItems.Sleeping,
                MenuItemAction = delegate
                {
                    // Clears SleepingViewModel on this locator.
                    SleepingViewModel = null;
                },
                ActivityType = ActivityType.Child,
                TypeOfActivity = typeof(Models.DailyActivity.Sleeping),
                DisplayImage = GlobalConstants.IconPaths.DailyActivities.Sleeping,
                DisplayGlyph = "\uE025",
                ShowDisplayImage = true,
                CanHaveEvent = true,
                Rank = 106
            });

            // Crying is the only daily activity that sets CanHaveEvent to false. Every other entry
            // in this region sets it to true, so code that filters on CanHaveEvent drops Crying
            // and keeps the other daily activities.
            _allAvailableMenuItems.Add(new MenuItem
            {
                DisplayName = Resx.Settings.MenuItems.Locale_MenuItems.DailyActivity_Crying,
                GoToPage = GlobalConstants.Pages.DailyActivity.CryingPage,
                MenuItemType = MenuItemTypes.DailyActivity,
                MenuItemId = Contracts.Services.Stores.ApplicationSettings.ValidMenuItems.Crying,
                MenuItemAction = delegate
                {
                    // Clears CryingViewModel on this locator.
                    CryingViewModel = null;
                },
                ActivityType = ActivityType.Child,
                TypeOfActivity = typeof(Models.DailyActivity.Crying),
                DisplayImage = GlobalConstants.IconPaths.DailyActivities.Crying,
                DisplayGlyph = "\uE035",
                ShowDisplayImage = true,
                CanHaveEvent = false,
                Rank = 107
            });

            // Tummy time is a Child activity with rank 108, one below AllFeedings, the last daily
            // entry.
            _allAvailableMenuItems.Add(new MenuItem
            {
                DisplayName = Resx.Settings.MenuItems.Locale_MenuItems.DailyActivity_TummyTime,
                GoToPage = GlobalConstants.Pages.DailyActivity.TummyTimePage,
                MenuItemType = MenuItemTypes.DailyActivity,
                MenuItemId = Contracts.Services.Stores.ApplicationSettings.ValidMenuItems.TummyTime,
                MenuItemAction = delegate
                {
                    // Clears TummyTimeViewModel on this locator.
                    TummyTimeViewModel = null;
                },
                ActivityType = ActivityType.Child,
                TypeOfActivity = typeof(Models.DailyActivity.TummyTime),
                DisplayImage = GlobalConstants.IconPaths.DailyActivities.TummyTime,
                DisplayGlyph = "\uE00C",
                ShowDisplayImage = true,
                CanHaveEvent = true,
                Rank = 108
            });

            // AllFeedings differs from the other daily entries. It has no MenuItemAction and no
            // TypeOfActivity, and its GoToPage is a history page rather than an entry page. Code
            // that calls MenuItemAction or reads TypeOfActivity on every entry must cope with the
            // MenuItem defaults for this one. The properties are listed in a different order, but
            // that does not change the result.
            _allAvailableMenuItems.Add(new MenuItem
            {
                DisplayName = Resx.Settings.MenuItems.Locale_MenuItems.DailyActivity_AllFeedings,
                MenuItemType = MenuItemTypes.DailyActivity,
                MenuItemId = Contracts.Services.Stores.ApplicationSettings.ValidMenuItems.AllFeedings,
                ActivityType = ActivityType.Child,
                DisplayImage = GlobalConstants.IconPaths.DailyActivities.AllFeedings,
                GoToPage = GlobalConstants.Pages.DailyActivity.AllFeedingsHistoryPage,
                DisplayGlyph = "\uE03C",
                ShowDisplayImage = true,
                CanHaveEvent = true,
                Rank = 109
            });

            #endregion

            #region Health_Milestones_Medicines    

            // The Health "All" entry has rank 599, one below the 600 shared by every other entry
            // in this region, so it alone has its own place in rank order. It sets no
            // ActivityType, TypeOfActivity or CanHaveEvent, so those keep their MenuItem defaults.
            _allAvailableMenuItems.Add(new MenuItem
            {
                DisplayName = Resx.Settings.MenuItems.Locale_MenuItems.Health_All,
                GoToPage = GlobalConstants.Pages.Health.HealthMainPage,
                MenuItemType = MenuItemTypes.Health,
                MenuItemId = Contracts.Services.Stores.ApplicationSettings.ValidMenuItems.AllHealth,
                MenuItemAction = delegate
                {
                    // Clears HealthMainViewModel on this locator.
                    HealthMainViewModel = null;
                },
                DisplayImage = GlobalConstants.IconPaths.Health.AllHealth,
                DisplayGlyph = "\uE02B",
                ShowDisplayImage = true,
                Rank = 599
            });

            // Allergy is a Child activity with rank 600, like the rest of the region, so ordering
            // by Rank alone leaves these entries tied. Any tie-breaking is up to the caller. It
            // leaves CanHaveEvent at its default, while DoctorVisit, Illness and Supplement set it
            // to true.
            _allAvailableMenuItems.Add(new MenuItem
            {
                DisplayName = Resx.Settings.MenuItems.Locale_MenuItems.Health_Allergy,
                GoToPage = GlobalConstants.Pages.Health.AllergyPage,
                MenuItemType = MenuItemTypes.Health,
                MenuItemId = Contracts.Services.Stores.ApplicationSettings.ValidMenuItems.Allergy,
                MenuItemAction = delegate
                {
                    // Clears AllergyViewModel on this locator.
                    AllergyViewModel = null;
                },
                ActivityType = ActivityType.Child,
                TypeOfActivity = typeof(Models.Health.Allergy),
                DisplayImage = GlobalConstants.IconPaths.Health.Allergy,
                DisplayGlyph = "\uE01F",
                ShowDisplayImage = true,
                Rank = 600
            });

            // Doctor visit is a Child activity with rank 600 and CanHaveEvent set to true.
            _allAvailableMenuItems.Add(new MenuItem
            {
                DisplayName = Resx.Settings.MenuItems.Locale_MenuItems.Health_Doctor_Visit,
                GoToPage = GlobalConstants.Pages.Health.DoctorVisitPage,
                MenuItemType = MenuItemTypes.Health,
                MenuItemId = Contracts.Services.Stores.ApplicationSettings.ValidMenuItems.DoctorVisit,
                MenuItemAction = delegate
                {
                    // Clears DoctorVisitViewModel on this locator.
                    DoctorVisitViewModel = null;
                },
                ActivityType = ActivityType.Child,
                TypeOfActivity = typeof(Models.Health.DoctorVisit),
                DisplayImage = GlobalConstants.IconPaths.Health.DoctorVisit,
                DisplayGlyph = "\uE016",
                ShowDisplayImage = true,
                CanHaveEvent = true,
                Rank = 600
            });

            // Illness is a Child activity with rank 600 and can have events, like DoctorVisit.
            _allAvailableMenuItems.Add(new MenuItem
            {
                DisplayName = Resx.Settings.MenuItems.Locale_MenuItems.Health_Illness,
                GoToPage = GlobalConstants.Pages.Health.IllnessPage,
                MenuItemType = MenuItemTypes.Health,
                MenuItemId = Contracts.Services.Stores.ApplicationSettings.ValidMenuItems.Illness,
                MenuItemAction = delegate
                {
                    // Clears IllnessViewModel on this locator.
                    IllnessViewModel = null;
                },
                ActivityType = ActivityType.Child,
                TypeOfActivity = typeof(Models.Health.Illness),
                DisplayImage = GlobalConstants.IconPaths.Health.Illness,
                DisplayGlyph = "\uE01D",
                ShowDisplayImage = true,
                CanHaveEvent = true,
                Rank = 600
            });

            // MedicineCabinet shares the Family activity type with Pumping and leaves
            // CanHaveEvent at the MenuItem default.
            _allAvailableMenuItems.Add(new MenuItem
            {
                DisplayName = Resx.Settings.MenuItems.Locale_MenuItems.Health_MedicineCabinet,
                GoToPage = GlobalConstants.Pages.Health.MedicineCabinetPage,
                MenuItemType = MenuItemTypes.Health,
                MenuItemId = Contracts.Services.Stores.ApplicationSettings.ValidMenuItems.MedicineCabinet,
                MenuItemAction = delegate
                {
                    // Clears MedicineCabinetViewModel; the Family activity type does not change
                    // what the action does.
                    MedicineCabinetViewModel = null;
                },
                ActivityType = ActivityType.Family,
                TypeOfActivity = typeof(Models.Health.MedicineCabinet),
                DisplayImage = GlobalConstants.IconPaths.Health.MedicineCabinet,
                DisplayGlyph = "\uE00B",
                ShowDisplayImage = true,
                Rank = 600
            });

            // Milestone is a Child activity with rank 600 and leaves CanHaveEvent at its default.
            // Its display and report pages are separate entries: this one and MilestoneReport
            // further down.
            _allAvailableMenuItems.Add(new MenuItem
            {
                DisplayName = Resx.Settings.MenuItems.Locale_MenuItems.Health_Milestone,
                GoToPage = GlobalConstants.Pages.Health.MilestonePage,
                MenuItemType = MenuItemTypes.Health,
                MenuItemId = Contracts.Services.Stores.ApplicationSettings.ValidMenuItems.Milestone,
                MenuItemAction = delegate
                {
                    // Clears MilestoneViewModel on this locator.
                    MilestoneViewModel = null;
                },
                ActivityType = ActivityType.Child,
                TypeOfActivity = typeof(Models.Health.Milestone),
                DisplayImage = GlobalConstants.IconPaths.Health.Milestone,
                DisplayGlyph = "\uE026",
                ShowDisplayImage = true,
                Rank = 600
            });

            // Supplement is a Child activity with rank 600 and CanHaveEvent set to true.
            _allAvailableMenuItems.Add(new MenuItem
            {
                DisplayName = Resx.Settings.MenuItems.Locale_MenuItems.Health_Supplement,
                GoToPage = GlobalConstants.Pages.Health.SupplementPage,
                MenuItemType = MenuItemTypes.Health,
                MenuItemId = Contracts.Services.Stores.ApplicationSettings.ValidMenuItems.Supplement,
                MenuItemAction = delegate
                {
                    // Clears SupplementViewModel on this locator.
                    SupplementViewModel = null;
                },
                ActivityType = ActivityType.Child,
                TypeOfActivity = typeof(Models.Health.Supplement),
                DisplayImage = GlobalConstants.IconPaths.Health.Supplement,
                DisplayGlyph = "\uE010",
                ShowDisplayImage = true,
                CanHaveEvent = true,
                Rank = 600
            });


            // ManualVaccine sets ShowDisplayImage to false and has no DisplayImage or
            // DisplayGlyph. Views that honour the flag show it as text only. ManualVitalStat below
            // is built the same way.
            _allAvailableMenuItems.Add(new MenuItem
            {
                DisplayName = Resx.Settings.MenuItems.Locale_MenuItems.Health_ManualVaccine,
                GoToPage = GlobalConstants.Pages.Health.ManualVaccinePage,
                MenuItemType = MenuItemTypes.Health,
                MenuItemId = Contracts.Services.Stores.ApplicationSettings.ValidMenuItems.ManualVaccine,
                MenuItemAction = delegate
                {
                    // Clears ManualVaccineViewModel on this locator.
                    ManualVaccineViewModel = null;
                },
                ActivityType = ActivityType.Child,
                TypeOfActivity = typeof(Models.Health.ManualVaccine),
                ShowDisplayImage = false,
                Rank = 600
            });

            // ManualVitalStat is a Child activity with rank 600 and, like ManualVaccine, has no
            // image or glyph.
            _allAvailableMenuItems.Add(new MenuItem
            {
                DisplayName = Resx.Settings.MenuItems.Locale_MenuItems.Health_ManualVitalStat,
                GoToPage = GlobalConstants.Pages.Health.ManualVitalStatPage,
                MenuItemType = MenuItemTypes.Health,
                MenuItemId = Contracts.Services.Stores.ApplicationSettings.ValidMenuItems.ManualVitalStat,
                MenuItemAction = delegate
                {
                    // Clears ManualVitalStatViewModel on this locator.
                    ManualVitalStatViewModel = null;
                },
                ActivityType = ActivityType.Child,
                TypeOfActivity = typeof(Models.Health.ManualVitalStat),
                ShowDisplayImage = false,
                Rank = 600
            });

            #endregion

            #region Baby_Care

            // The BabyCare "All" entry has rank 650 and every other baby care entry has 651, the
            // same pattern as Health with 599 and 600. It sets no ActivityType or TypeOfActivity.
            _allAvailableMenuItems.Add(new MenuItem
            {
                DisplayName = Resx.Settings.MenuItems.Locale_MenuItems.BabyCare_All,
                GoToPage = GlobalConstants.Pages.BabyCare.BabyCareMainPage,
                MenuItemType = MenuItemTypes.BabyCare,
                MenuItemId = Contracts.Services.Stores.ApplicationSettings.ValidMenuItems.AllBabyCare,
                MenuItemAction = delegate
                {
                    // Clears BabyCareMainViewModel on this locator.
                    BabyCareMainViewModel = null;
                },
                DisplayImage = GlobalConstants.IconPaths.BabyCare.AllBabyCare,
                DisplayGlyph = "\uE012",
                ShowDisplayImage = true,
                Rank = 650
            });

            // Bath time is a Child activity with rank 651. None of the baby care entries set
            // CanHaveEvent, so the whole region keeps the MenuItem default.
            _allAvailableMenuItems.Add(new MenuItem
            {
                DisplayName = Resx.Settings.MenuItems.Locale_MenuItems.BabyCare_BathTime,
                GoToPage = GlobalConstants.Pages.BabyCare.BathTimePage,
                MenuItemType = MenuItemTypes.BabyCare,
                MenuItemId = Contracts.Services.Stores.ApplicationSettings.ValidMenuItems.BathTime,
                MenuItemAction = delegate
                {
                    // Clears BathTimeViewModel on this locator.
                    BathTimeViewModel = null;
                },
                ActivityType = ActivityType.Child,
                TypeOfActivity = typeof(Models.BabyCare.BathTime),
                DisplayImage = GlobalConstants.IconPaths.BabyCare.BathTime,
                DisplayGlyph = "\uE023",
                ShowDisplayImage = true,
                Rank = 651
            });

            // Massage is a Child activity with rank 651, tied with the other baby care records.
            _allAvailableMenuItems.Add(new MenuItem
            {
                DisplayName = Resx.Settings.MenuItems.Locale_MenuItems.BabyCare_Massage,
                GoToPage = GlobalConstants.Pages.BabyCare.MassagePage,
                MenuItemType = MenuItemTypes.BabyCare,
                MenuItemId = Contracts.Services.Stores.ApplicationSettings.ValidMenuItems.Massage,
                MenuItemAction = delegate
                {
                    // Clears MassageViewModel on this locator.
                    MassageViewModel = null;
                },
                ActivityType = ActivityType.Child,
                TypeOfActivity = typeof(Models.BabyCare.Massage),
                DisplayImage = GlobalConstants.IconPaths.BabyCare.Massage,
                DisplayGlyph = "\uE00F",
                ShowDisplayImage = true,
                Rank = 651
            });

            // Nail clipping is a Child activity with rank 651.
            _allAvailableMenuItems.Add(new MenuItem
            {
                DisplayName = Resx.Settings.MenuItems.Locale_MenuItems.BabyCare_NailClipping,
                GoToPage = GlobalConstants.Pages.BabyCare.NailClippingPage,
                MenuItemType = MenuItemTypes.BabyCare,
                MenuItemId = Contracts.Services.Stores.ApplicationSettings.ValidMenuItems.NailClipping,
                MenuItemAction = delegate
                {
                    // Clears NailClippingViewModel on this locator.
                    NailClippingViewModel = null;
                },
                ActivityType = ActivityType.Child,
                TypeOfActivity = typeof(Models.BabyCare.NailClipping),
                DisplayImage = GlobalConstants.IconPaths.BabyCare.NailClipping,
                DisplayGlyph = "\uE02D",
                ShowDisplayImage = true,
                Rank = 651
            });

            // Oral care is a Child activity with rank 651.
            _allAvailableMenuItems.Add(new MenuItem
            {
                DisplayName = Resx.Settings.MenuItems.Locale_MenuItems.BabyCare_OralCare,
                GoToPage = GlobalConstants.Pages.BabyCare.OralCarePage,
                MenuItemType = MenuItemTypes.BabyCare,
                MenuItemId = Contracts.Services.Stores.ApplicationSettings.ValidMenuItems.OralCare,
                MenuItemAction = delegate
                {
                    // Clears OralCareViewModel on this locator.
                    OralCareViewModel = null;
                },
                ActivityType = ActivityType.Child,
                TypeOfActivity = typeof(Models.BabyCare.OralCare),
                DisplayImage = GlobalConstants.IconPaths.BabyCare.OralCare,
                DisplayGlyph = "\uE011",
                ShowDisplayImage = true,
                Rank = 651
            });

            // Outdoor is a Child activity with rank 651.
            _allAvailableMenuItems.Add(new MenuItem
            {
                DisplayName = Resx.Settings.MenuItems.Locale_MenuItems.BabyCare_Outdoor,
                GoToPage = GlobalConstants.Pages.BabyCare.OutdoorPage,
                MenuItemType = MenuItemTypes.BabyCare,
                MenuItemId = Contracts.Services.Stores.ApplicationSettings.ValidMenuItems.Outdoor,
                MenuItemAction = delegate
                {
                    // Clears OutdoorViewModel on this locator.
                    OutdoorViewModel = null;
                },
                ActivityType = ActivityType.Child,
                TypeOfActivity = typeof(Models.BabyCare.Outdoor),
                DisplayImage = GlobalConstants.IconPaths.BabyCare.Outdoor,
                DisplayGlyph = "\uE030",
                ShowDisplayImage = true,
                Rank = 651
            });

            // Playtime is a Child activity with rank 651.
            _allAvailableMenuItems.Add(new MenuItem
            {
                DisplayName = Resx.Settings.MenuItems.Locale_MenuItems.BabyCare_Playtime,
                GoToPage = GlobalConstants.Pages.BabyCare.PlaytimePage,
                MenuItemType = MenuItemTypes.BabyCare,
                MenuItemId = Contracts.Services.Stores.ApplicationSettings.ValidMenuItems.Playtime,
                MenuItemAction = delegate
                {
                    // Clears PlaytimeViewModel on this locator.
                    PlaytimeViewModel = null;
                },
                ActivityType = ActivityType.Child,
                TypeOfActivity = typeof(Models.BabyCare.Playtime),
                DisplayImage = GlobalConstants.IconPaths.BabyCare.Playtime,
                DisplayGlyph = "\uE03A",
                ShowDisplayImage = true,
                Rank = 651
            });

            // Reading is a Child activity with rank 651 and is the last baby care entry added.
            _allAvailableMenuItems.Add(new MenuItem
            {
                DisplayName = Resx.Settings.MenuItems.Locale_MenuItems.BabyCare_Reading,
                GoToPage = GlobalConstants.Pages.BabyCare.ReadingPage,
                MenuItemType = MenuItemTypes.BabyCare,
                MenuItemId = Contracts.Services.Stores.ApplicationSettings.ValidMenuItems.Reading,
                MenuItemAction = delegate
                {
                    // Clears ReadingViewModel on this locator.
                    ReadingViewModel = null;
                },
                ActivityType = ActivityType.Child,
                TypeOfActivity = typeof(Models.BabyCare.Reading),
                DisplayImage = GlobalConstants.IconPaths.BabyCare.Reading,
                DisplayGlyph = "\uE01E",
                ShowDisplayImage = true,
                Rank = 651
            });

            #endregion

            #region Events

            // ManageEvents sits in the Events region, but its MenuItemType is Tools. Grouping by
            // type therefore puts it with MilkBank, Blog, Training, LiveEvents and ManageSharing
            // rather than in an events group of its own. Its icon comes from the Settings icon
            // set, and rank 700 places it between baby care and reporting.
            _allAvailableMenuItems.Add(new MenuItem
            {
                DisplayName = Resx.Settings.MenuItems.Locale_MenuItems.Events_Manage,
                GoToPage = GlobalConstants.Pages.Events.ManageEventsPage,
                MenuItemType = MenuItemTypes.Tools,
                MenuItemId = Contracts.Services.Stores.ApplicationSettings.ValidMenuItems.ManageEvents,
                MenuItemAction = delegate
                {
                    // Clears ManageEventsViewModel on this locator.
                    ManageEventsViewModel = null;
                },
                DisplayImage = GlobalConstants.IconPaths.Settings.EventReminder,
                DisplayGlyph = "\uE02E",
                ShowDisplayImage = true,
                Rank = 700
            });

            #endregion

            #region Stats_Trends

            // The Reporting "All" entry has rank 720, and the reporting entries after it share
            // 721. None of the reporting entries set ActivityType, TypeOfActivity or CanHaveEvent.
            _allAvailableMenuItems.Add(new MenuItem
            {
                DisplayName = Resx.Settings.MenuItems.Locale_MenuItems.Reporting_All,
                GoToPage = GlobalConstants.Pages.Reporting.ReportingMainPage,
                MenuItemType = MenuItemTypes.ChartsReports,
                MenuItemId = Contracts.Services.Stores.ApplicationSettings.ValidMenuItems.AllReporting,
                MenuItemAction = delegate
                {
                    // Clears ReportingMainViewModel on this locator.
                    ReportingMainViewModel = null;
                },
                DisplayImage = GlobalConstants.IconPaths.Reporting.AllReporting,
                DisplayGlyph = "\uE027",
                ShowDisplayImage = true,
                Rank = 720
            });


            // The id is ValidMenuItems.DailyActivitySummary, while the page and view model use the
            // ActivitySummary name. The detail entry below follows the same pattern with
            // DailyActivityDetail.
            _allAvailableMenuItems.Add(new MenuItem
            {
                DisplayName = Resx.Settings.MenuItems.Locale_MenuItems.Reporting_Activity_Summary,
                GoToPage = GlobalConstants.Pages.Reporting.ActivitySummaryPage,
                MenuItemType = MenuItemTypes.ChartsReports,
                MenuItemId = Contracts.Services.Stores.ApplicationSettings.ValidMenuItems.DailyActivitySummary,
                MenuItemAction = delegate
                {
                    // Clears ActivitySummaryViewModel on this locator.
                    ActivitySummaryViewModel = null;
                },
                DisplayImage = GlobalConstants.IconPaths.Reporting.ActivitySummary,
                DisplayGlyph = "\uE029",
                ShowDisplayImage = true,
                Rank = 721
            });

            // Activity detail is a ChartsReports entry with rank 721, paired with the summary
            // above.
            _allAvailableMenuItems.Add(new MenuItem
            {
                DisplayName = Resx.Settings.MenuItems.Locale_MenuItems.Reporting_Activity_Detail,
                GoToPage = GlobalConstants.Pages.Reporting.ActivityDetailPage,
                MenuItemType = MenuItemTypes.ChartsReports,
                MenuItemId = Contracts.Services.Stores.ApplicationSettings.ValidMenuItems.DailyActivityDetail,
                MenuItemAction = delegate
                {
                    // Clears ActivityDetailViewModel on this locator.
                    ActivityDetailViewModel = null;
                },
                DisplayImage = GlobalConstants.IconPaths.Reporting.ActivityDetail,
                DisplayGlyph = "\uE02A",
                ShowDisplayImage = true,
                Rank = 721
            });

            // Growth uses a Reporting page and a Reporting icon but has MenuItemType Health, and
            // Vaccines below does the same. Grouping by type lists both with the health entries,
            // while their rank of 721 places them among the reports.
            _allAvailableMenuItems.Add(new MenuItem
            {
                DisplayName = Resx.Settings.MenuItems.Locale_MenuItems.Reporting_Growth,
                GoToPage = GlobalConstants.Pages.Reporting.GrowthPage,
                MenuItemType = MenuItemTypes.Health,
                MenuItemId = Contracts.Services.Stores.ApplicationSettings.ValidMenuItems.Growth,
                MenuItemAction = delegate
                {
                    // Clears GrowthViewModel on this locator.
                    GrowthViewModel = null;
                },
                DisplayImage = GlobalConstants.IconPaths.Reporting.Growth,
                DisplayGlyph = "\uE01B",
                ShowDisplayImage = true,
                Rank = 721
            });



            // Vaccines is typed as Health although it lives in the reporting region and uses a
            // reporting page.
            _allAvailableMenuItems.Add(new MenuItem
            {
                DisplayName = Resx.Settings.MenuItems.Locale_MenuItems.Reporting_Vaccines,
                GoToPage = GlobalConstants.Pages.Reporting.VaccinesPage,
                MenuItemType = MenuItemTypes.Health,
                MenuItemId = Contracts.Services.Stores.ApplicationSettings.ValidMenuItems.Vaccines,
                MenuItemAction = delegate
                {
                    // Clears VaccinesViewModel on this locator.
                    VaccinesViewModel = null;
                },
                DisplayImage = GlobalConstants.IconPaths.Reporting.Vaccines,
                DisplayGlyph = "\uE019",
                ShowDisplayImage = true,
                Rank = 721
            });

            // Pediatrician report is a ChartsReports entry with rank 721.
            _allAvailableMenuItems.Add(new MenuItem
            {
                DisplayName = Resx.Settings.MenuItems.Locale_MenuItems.Reporting_PediatricianReport,
                GoToPage = GlobalConstants.Pages.Reporting.PediatricianReportPage,
                MenuItemType = MenuItemTypes.ChartsReports,
                MenuItemId = Contracts.Services.Stores.ApplicationSettings.ValidMenuItems.PediatricianReport,
                MenuItemAction = delegate
                {
                    // Clears PediatricianReportViewModel on this locator.
                    PediatricianReportViewModel = null;
                },
                DisplayImage = GlobalConstants.IconPaths.Reporting.PediatricianReport,
                DisplayGlyph = "\uE018",
                ShowDisplayImage = true,
                Rank = 721
            });

            // Milestone report is a ChartsReports entry with rank 721. It is separate from the
            // Health Milestone entry and has its own id and view model.
            _allAvailableMenuItems.Add(new MenuItem
            {
                DisplayName = Resx.Settings.MenuItems.Locale_MenuItems.Reporting_MilestoneReport,
                GoToPage = GlobalConstants.Pages.Reporting.MilestoneReportPage,
                MenuItemType = MenuItemTypes.ChartsReports,
                MenuItemId = Contracts.Services.Stores.ApplicationSettings.ValidMenuItems.MilestoneReport,
                MenuItemAction = delegate
                {
                    // Clears MilestoneReportViewModel on this locator.
                    MilestoneReportViewModel = null;
                },
                DisplayImage = GlobalConstants.IconPaths.Reporting.MilestoneReport,
                DisplayGlyph = "\uE022",
                ShowDisplayImage = true,
                Rank = 721
            });

            // ActivityStats has the only action that does more than clear a property: it may also
            // preset the report from the user's recording history.
            _allAvailableMenuItems.Add(new MenuItem
            {
                DisplayName = Resx.Settings.MenuItems.Locale_MenuItems.Reporting_ActivityStats,
                GoToPage = GlobalConstants.Pages.Reporting.ActivityStatsPage,
                MenuItemType = MenuItemTypes.ChartsReports,
                MenuItemId = Contracts.Services.Stores.ApplicationSettings.ValidMenuItems.ActivityStats,
                MenuItemAction = delegate
                {
                    // The property is cleared first, and only then can the steps below call
                    // DefaultReportSettings on ActivityStatsViewModel, so this order must be kept.
                    ActivityStatsViewModel = null;

                    //load up default setting
                    var setting = GlobalSettings.AppSettings;
                    // Three nested conditions must all hold: ActivitiesRecordedCount below 10, an
                    // account age below 10 days measured from UserAccount.CreatedOn to
                    // DateTime.UtcNow, and a non-null, non-empty ValidMenuItemsRecorded. For
                    // example, 4 activities on an account created 3.5 days ago passes. Exactly 10
                    // activities, or exactly 10.0 days, fails because both comparisons are strict.
                    // The null and Count check stops the ordering from running when nothing has
                    // been recorded.
                    var ma = setting.MarketingAnalytics;

                    //if fewer than 10 items recorded and the account is less than 10 days old, default the report to the most recorded item
                    if (ma.ActivitiesRecordedCount < 10)
                        if (
                            (DateTime.UtcNow - setting.UserAccount.CreatedOn).TotalDays <
                            10d)
                            if (ma.ValidMenuItemsRecorded != null && ma.ValidMenuItemsRecorded.Count > 0)
                            {
                                // Orders the recorded entries by Value, highest first, and takes
                                // the first one. With counts of 5, 3 and 5, one of the two entries
                                // with 5 is chosen. OrderByDescending is stable, so a tie goes to
                                // whichever entry the collection enumerates first.
                                var d = ma.ValidMenuItemsRecorded.OrderByDescending(i => i.Value).FirstOrDefault();
                                // DefaultReportSettings receives the Key of the chosen entry, not
                                // its count.
                                if (!d.Equals(null))
                                    ActivityStatsViewModel.DefaultReportSettings(d.Key);
                            }
                },
                DisplayImage = GlobalConstants.IconPaths.Reporting.StatsAndTrends,
                DisplayGlyph = "\uE02C",
                ShowDisplayImage = true,
                Rank = 721
            });

            #endregion

            #region Tools

            // MilkBank is a Tools entry with rank 750 and an icon from the Settings set. It sets
            // no ActivityType or TypeOfActivity.
            _allAvailableMenuItems.Add(new MenuItem
            {
                DisplayName = Resx.Settings.MenuItems.Locale_MenuItems.Tools_MilkBank,
                GoToPage = GlobalConstants.Pages.MilkBank.MilkBankMainPage,
                MenuItemType = MenuItemTypes.Tools,
                MenuItemId = Contracts.Services.Stores.ApplicationSettings.ValidMenuItems.MilkBank,
                MenuItemAction = delegate
                {
                    // Clears MilkBankMainViewModel on this locator.
                    MilkBankMainViewModel = null;
                },
                DisplayImage = GlobalConstants.IconPaths.Settings.MilkBank,
                DisplayGlyph = "\uE02F",
                ShowDisplayImage = true,
                Rank = 750
            });

            #endregion

            #region Marketing

            // Blog sets GoToPage to string.Empty and does its work in an async action instead of a
            // page key. Its rank is 752, after ManageSharing at 751.
            _allAvailableMenuItems.Add(new MenuItem
            {
                DisplayName = Resx.Settings.MenuItems.Locale_MenuItems.Setting_Blog,
                GoToPage = string.Empty,
                MenuItemType = MenuItemTypes.Tools,
                MenuItemId = Contracts.Services.Stores.ApplicationSettings.ValidMenuItems.Blog,
                MenuItemAction = async delegate
                {
                    // Awaits MarketingEngine.OpenBlog with "Favorites" and null. Because the
                    // delegate is async, it hands control back to whoever invoked it at the first
                    // await that has not yet completed.
                    await GlobalServices.MarketingEngine.OpenBlog("Favorites", null);
                },
                DisplayImage = GlobalConstants.IconPaths.Marketing.Blog,
                DisplayGlyph = "\uE03D",
                ShowDisplayImage = true,
                Rank = 752
            });

            // Training sets no GoToPage at all, so it keeps the MenuItem default, unlike Blog,
            // which sets string.Empty explicitly. It is a Tools entry with rank 753.
            _allAvailableMenuItems.Add(new MenuItem
            {
                DisplayName = Resx.Settings.MenuItems.Locale_MenuItems.Tools_Training,
                MenuItemType = MenuItemTypes.Tools,
                MenuItemId = Contracts.Services.Stores.ApplicationSettings.ValidMenuItems.Training,
                MenuItemAction = delegate
                {
                    // Calls OpenTraining with three fixed strings. Nothing here awaits or inspects
                    // its result, and no view model property is cleared.
                    GlobalServices.MarketingEngine.OpenTraining("Menu", "Breastfeeding", "Menu");
                },
                DisplayImage = GlobalConstants.IconPaths.Settings.Learn,
                DisplayGlyph = "\uE03E",
                ShowDisplayImage = true,
                Rank = 753
            });

            // LiveEvents has a page but no MenuItemAction, so choosing it clears no view model. At
            // rank 754 it is the highest-ranked entry in the catalogue.
            _allAvailableMenuItems.Add(new MenuItem
            {
                DisplayName = Resx.Settings.MenuItems.Locale_MenuItems.Settings_LiveEvents,
                GoToPage = GlobalConstants.Pages.Settings.Marketing.LiveEventsPage,
                MenuItemType = MenuItemTypes.Tools,
                MenuItemId = Contracts.Services.Stores.ApplicationSettings.ValidMenuItems.LiveEvents,
                DisplayImage = GlobalConstants.IconPaths.Marketing.LiveEvent,
                DisplayGlyph = "\uE042",
                ShowDisplayImage = true,
                Rank = 754
            });

            #endregion

            #region Sharing

            // ManageSharing is added last but has rank 751, between MilkBank (750) and Blog (752),
            // so for this entry rank order and list order differ. Its action is written on one
            // line and, like most others, only clears a single view model property.
            _allAvailableMenuItems.Add(new MenuItem
            {
                DisplayName = Resx.Settings.MenuItems.Locale_MenuItems.Setting_Sharing,
                GoToPage = GlobalConstants.Pages.Settings.Sharing.ManageSharingPage,
                MenuItemType = MenuItemTypes.Tools,
                MenuItemId = Contracts.Services.Stores.ApplicationSettings.ValidMenuItems.ManageSharing,
                MenuItemAction = delegate { ManageSharingViewModel = null; },
                DisplayImage = GlobalConstants.IconPaths.Settings.ManageSharing,
                DisplayGlyph = "\uE03F",
                ShowDisplayImage = true,
                Rank = 751
            });

            #endregion

            // Returns the field itself, so this first caller and every later caller share the same
            // list reference.
            return _allAvailableMenuItems;
        }
    }
}
