/*
 * Sets up and tears down a demo mode. The view model holds a placeholder user and child.
 * ConfigureDemo switches the container to demo data stores, marks the app as an initialized demo
 * at the IAPPro purchase level, builds one family around the child and navigates to the
 * favorite-menu page. ConfigureDemoData fills the stores with 70 days of generated activity for
 * the menu items found in the given favorites list, adds one event and, when milk bank is
 * involved, adds inventory deposits and milk bank settings. The Create helpers share the _has
 * flags, three resource strings and one Random instance, all prepared by ConfigureDemoData before
 * it calls them. UnConfigureDemo re-registers the regular stores and services and clears the demo
 * flags.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using FenraVel.Common.Helpers;
using FenraVel.Common.PCL.Common.Services.Store.MilkBank;
using FenraVel.Common.Services;
using FenraVel.Contracts.Enums;
using FenraVel.Contracts.Services;
using FenraVel.Contracts.Services.Notification;
using FenraVel.Contracts.Services.Navigation;
using FenraVel.Contracts.Services.Stores.Activity;
using FenraVel.Contracts.Services.Stores.ApplicationSettings;
using FenraVel.Models.DailyActivity;
using FenraVel.Models.Enums;
using FenraVel.Models.Enums.MilkBank;
using FenraVel.Models.Setting;
using FenraVel.ViewModels.Base;
using FenraVel.Common.PCL.ViewModels.Events;
using FenraVel.Models.Setting.MilkBank;
using FenraVel.Models.MilkBank;
using FenraVel.Models.Event;
using FenraVel.Models.Enums.Event;
using FenraVel.Models.Health;
using FenraVel.Resx.Settings.StartUp;
using FenraVel.Resx.Settings.Main;
using FenraVel.Resx.Shared.ReferenceData;

namespace FenraVel.ViewModels.Settings.StartUp
{
    public class ConfigureDemoViewModel : BrimebexViewModelBase
    {
        /// <summary>
        /// Fixed id reused as the user id, family id, family owner id, birth vital stat id, pumping
        /// family id and deposit creator. This lets every seeded record point at the same demo user
        /// and family.
        /// </summary>
        public static readonly Guid DemoVersionGuid = new Guid("A57D2E80-E7AA-47B9-84BD-21865970C773");

        private readonly IContainerLocator _containerLocator;
        private readonly ViewModelLocator _locator;

        #region Constructor

        /// <summary>
        /// Builds the placeholder user and child at construction, so the bound properties are never
        /// null when the page first binds to them.
        /// </summary>
        public ConfigureDemoViewModel(INavigationService navigationService, IContainerLocator containerLocator, ViewModelLocator locator)
            : base(navigationService)
        {
            _containerLocator = containerLocator;
            _locator = locator;

            CreateUserChild();
        }

        /// <summary>
        /// The child is created without a name. ConfigureDemo refuses to continue until Child.Name
        /// has a non-blank value, so the name has to be entered before the demo can start. The
        /// birth date is set 42 + 4 = 46 days before now.
        /// </summary>
        void CreateUserChild()
        {
            UserAccount = new User
            {
                UserId = DemoVersionGuid,
                Email = "demo@babylog.example",
                Name = "Demo"
            };

            Child = new Child
            {
                LastUpdatedOn = DateTime.Now,
                Gender = GenderEnum.Female,
                BirthDate = DateTime.Now.AddDays(-42).AddDays(-4),
                Color = "#0570DE"
            };
        }

        #endregion

        #region Properties

        private User _userAccount;

        /// <summary>
        /// Setting the same reference again returns early, so no change notification is raised.
        /// </summary>
        public User UserAccount
        {
            get { return _userAccount; }
            set
            {
                if (_userAccount == value)
                {
                    return;
                }

                _userAccount = value;
                RaisePropertyChanged(() => UserAccount);
            }
        }

        private Child _child;

        public Child Child
        {
            get { return _child; }
            set
            {
                if (_child == value)
                {
                    return;
                }

                _child = value;
                RaisePropertyChanged(() => Child);
            }
        }

        /// <summary>
        /// The position of each entry matters: SelectedMeasurementScale treats index 0 as English
        /// and index 1 as metric.
        /// </summary>
        private readonly List<string> _measurementScale = new List<string>
        {
            Locale_MainSettings.MeasurementScale_English,
            Locale_MainSettings.MeasurementScale_Metric
        };

        public List<string> MeasurementScale
        {
            get { return _measurementScale; }
        }

        /// <summary>
        /// Maps UserAccount.UseMetric to a list index for binding. Any value other than true reads
        /// as 0 (English). Writing 1 sets metric, and writing any other index clears it.
        /// </summary>
        public int SelectedMeasurementScale
        {
            get { return UserAccount.UseMetric == true ? 1 : 0; }
            set { UserAccount.UseMetric = value == 1; }
        }

        private List<GenderEnum> _genderEnums;
        
        /// <summary>
        /// Built lazily on first read and then cached in _genderEnums.
        /// </summary>
        public List<GenderEnum> GenderEnums
        {
            get
            {
                return _genderEnums ?? (_genderEnums = new List<GenderEnum>
                {
                    GenderEnum.Female,
                    GenderEnum.Male
                });
            }
        }

        #endregion //Properties

        #region Commands

        private RelayCommand _configureDemoCommand;
        /// <summary>
        /// Created once and cached. The Task returned by ConfigureDemo is not awaited inside the
        /// command.
        /// </summary>
        public RelayCommand ConfigureDemoCommand
        {
            get
            {
                return _configureDemoCommand
                       ?? (_configureDemoCommand = new RelayCommand(
                           () =>
                           {
                               ConfigureDemo();
                           }));
            }
        }

        /// <summary>
        /// Returns a completed task when validation fails, so callers can await it either way.
        /// Otherwise it returns the navigation task.
        /// </summary>
        public Task ConfigureDemo()
        {
            // Blank or whitespace names stop the whole setup before any store or global setting is
            // touched.
            if (string.IsNullOrWhiteSpace(Child.Name))
            {
                GlobalServices.NotificationService.DisplayMessage(
                    Locale_ConfigureDemo.Notification_NameRequired_Message,
                    Locale_ConfigureDemo.Notification_NameRequired_Caption);

                return Task.FromResult(true);
            }

            // IsBusy is set through the dispatcher with BeginInvoke. The flag therefore changes on
            // the UI thread, possibly after the store registration below has already started.
            GlobalServices.DispatcherService.BeginInvoke(() =>
            {
                IsBusy = true;
            });

            // Order matters here. The demo stores must be registered before resolving
            // IApplicationSettingsStore, so the settings object is bound to the demo store. The
            // user, family and child assigned later in ConfigureUserFamilyChild are then written
            // into that demo store.
            _containerLocator.RegisterDemoDataStores();
            GlobalSettings.AppSettings.InitApplicationSettingsStore(_containerLocator.Container.Resolve<IApplicationSettingsStore>());

            GlobalSettings.AppSettings.DefaultBottleFeedingValuesOnNewActivity = true;
            GlobalSettings.AppSettings.DisplayMainPageWelcomeGlance = true;
            GlobalSettings.AppSettings.DisplayMainPageWelcomeJournal = true;
            GlobalSettings.AppSettings.DisplayMainPageWelcomeStats = true;
            // Marks the session as demo and onboarding, unlocks the IAPPro level and flags the app
            // as initialized before the data-related objects are rebuilt.
            GlobalSettings.IsDemoVersion = true;
            GlobalSettings.IsDemoVersionOnboarding = true;
            GlobalSettings.AddOnFeatures.EffectivePurchaseLevel = AppPurchaseLevelEnum.IAPPro;
            GlobalSettings.IsInitialized = true;

            // Assigns the child and family ids that ConfigureDemoData later reads. Running
            // ConfigureDemoData before this step would seed data under an unassigned ChildId.
            ConfigureUserFamilyChild();

            // Rebuilt only after the user, family and child are in the settings, so the rebuilt
            // objects see the demo selection.
            _locator.InitDataRelatedObjects();

            return _navigationService.NavigateToAsync(
                GlobalConstants.Pages.SelectFavoriteMenuItemsPage);
        }

        /// <summary>
        /// Reverses ConfigureDemo in roughly the opposite order: the flags first, then the cached
        /// milk bank managers, then the store registrations.
        /// </summary>
        public void UnConfigureDemo()
        {
            // remove all the demo stuff
            GlobalSettings.IsDemoVersion = false;
            // Purchase level goes back to Unknown, and IsInitialized goes back to false.
            GlobalSettings.AddOnFeatures.EffectivePurchaseLevel = AppPurchaseLevelEnum.Unknown;
            GlobalSettings.IsInitialized = false;
            // Cached milk bank state managers are dropped so none of them keep working against
            // demo data after the stores are swapped.
            ViewModelLocator.ClearMilkBankStateManagers();

            // The regular stores are registered before the settings store is resolved and passed
            // to InitApplicationSettingsStore, so settings point at real storage again.
            _containerLocator.RegisterDataStores();
            GlobalSettings.AppSettings.InitApplicationSettingsStore(_containerLocator.Container.Resolve<IApplicationSettingsStore>());
            // The device notification service is re-registered, and the global reference is
            // refreshed from the container.
            _containerLocator.RegisterDeviceNotificationService();
            GlobalServices.DeviceNotificationService = _containerLocator.Container.Resolve<IDeviceNotificationService>();

            // Clears the cached glance view model before the data-related objects are rebuilt
            // against the restored stores.
            _locator.GlanceViewModel = null;
            _locator.InitDataRelatedObjects();

            // Refreshes the in-process indicators and the in-process activity list last, after the
            // stores and view models have been replaced.
            GlobalServices.InProcessIndicatorService.RefreshIndicators();
            ViewModelLocator.InProcessActivityContainer.UpdateInProcessActivityList();
        }
        
        private RelayCommand _watchDemoVideoCommand;
        public RelayCommand WatchDemoVideoCommand
        {
            get
            {
                return _watchDemoVideoCommand
                       ?? (_watchDemoVideoCommand = new RelayCommand(WatchDemoVideo));
            }
        }

        /// <summary>
        /// Opens a fixed external video address through the device info service.
        /// </summary>
        private void WatchDemoVideo()
        {
            GlobalServices.DeviceInfoService.NavigateToUrl("https://youtu.be/C_SxxIl3NNc");
        }
        #endregion

        /// <summary>
        /// Gives the child a fresh Guid on every call. The family, owner and vital stat ids use the
        /// shared demo Guid, so the single family's owner matches UserAccount.UserId.
        /// </summary>
        private void ConfigureUserFamilyChild()
        {
            Child.ChildId = Guid.NewGuid();
            Child.BirthVitalStat = new VitalStat { VitalStatId = DemoVersionGuid, RecordedOn = DateTime.Now };
            Child.FamilyId = DemoVersionGuid;
            // The user gets exactly one family, and that family contains only this child.
            UserAccount.Families = new ObservableCollection<Family>
            {
                new Family
                {
                    Name = "Demo",
                    FamilyId = DemoVersionGuid,
                    OwnerId = DemoVersionGuid,
                    Children = new ObservableCollection<Child>{ Child }
                }
            };

            // Makes the demo user, its only family and the child the current selection in the
            // application settings.
            GlobalSettings.AppSettings.UserAccount = UserAccount;
            GlobalSettings.AppSettings.SelectedFamily = UserAccount.Families[0];
            GlobalSettings.AppSettings.SelectedChild = Child;

            // New favorites are appended with Rank set to the current count plus one. Starting
            // from an empty list, Diaper gets rank 1 and AllFeedings gets rank 2.
            var favorites = GlobalSettings.AppSettings.FavoriteMenuItemParts;
            favorites.Add(new MenuItemPart { MenuItemId = ValidMenuItems.Diaper, Rank = favorites.Count + 1 });
            favorites.Add(new MenuItemPart { MenuItemId = ValidMenuItems.AllFeedings, Rank = favorites.Count + 1 });

            GlobalSettings.AppSettings.DefaultBottleFeedingValuesOnNewActivity = true;
        }

        /// <summary>
        /// Random offset in minutes (-2 to +3)
        /// </summary>
        private int _newDateTimeOffset
        {
            // Each read draws a new value, so every helper that uses it shifts its time by its own
            // amount. Next(0, 6) gives 0 to 5, which becomes -2 to +3 after subtracting 2.
            get { return _randomizer.Next(0, 6) - 2; }
        }

        /// <summary>
        /// Requires ConfigureDemo to have run first, because Child.ChildId and FamilyId are
        /// assigned there. The favorites list may be extended in place with bottle, pumping and
        /// milk bank entries.
        /// </summary>
        public async Task ConfigureDemoData(List<MenuItemPart> favorites)
        {
            // The ids are captured once and reused for every record seeded below.
            var childId = Child.ChildId;
            var familyId = Child.FamilyId;

            // Each flag records whether its menu item is in the favorites. The matching Create
            // helper returns without saving anything when its flag is false.
            _hasBottle = favorites.Any(f => f.MenuItemId == ValidMenuItems.BottleFeeding);
            _hasBreast = favorites.Any(f => f.MenuItemId == ValidMenuItems.BreastFeeding);
            _hasDiaper = favorites.Any(f => f.MenuItemId == ValidMenuItems.Diaper);
            _hasPumping = favorites.Any(f => f.MenuItemId == ValidMenuItems.Pumping);
            _hasSleeping = favorites.Any(f => f.MenuItemId == ValidMenuItems.Sleeping);
            _hasSolidFood = favorites.Any(f => f.MenuItemId == ValidMenuItems.SolidFoodFeeding);
            _hasTummyTime = favorites.Any(f => f.MenuItemId == ValidMenuItems.TummyTime);
            _hasIllness = favorites.Any(f => f.MenuItemId == ValidMenuItems.Illness);
            _hasMilkBank = favorites.Any(f => f.MenuItemId == ValidMenuItems.MilkBank);

            // These values are taken by position from delimited resource lists: diaper colors
            // index 1, bottle contents index 0, sleep interruption reasons index 0. Reordering
            // those lists changes which value the seed data uses.
            _yellowWithSeedsString = StringHelpers.ExtractListFromDelimetedResx(Locale_DefaultReferenceData.DiaperChangeColors)[1];
            _breastMilkString = StringHelpers.ExtractListFromDelimetedResx(Locale_DefaultReferenceData.BottleContents)[0];
            _hungryString = StringHelpers.ExtractListFromDelimetedResx(Locale_DefaultReferenceData.SleepingInterruptionsReasons)[0];

            // Drag in all the ChildActivityStore services needed down below
            var bottleFeedingStore = _containerLocator.Container.Resolve<IChildActivityStore<BottleFeeding>>();
            // The pumping store is family-scoped, unlike the other activity stores, which are
            // child-scoped.
            var breastFeedingStore = _containerLocator.Container.Resolve<IChildActivityStore<BreastFeeding>>();
            var diaperChangeStore = _containerLocator.Container.Resolve<IChildActivityStore<DiaperChange>>();
            var pumpingStore = _containerLocator.Container.Resolve<IFamilyActivityStore<Pumping>>();
            var sleepingStore = _containerLocator.Container.Resolve<IChildActivityStore<Sleeping>>();
            var tummyTimeStore = _containerLocator.Container.Resolve<IChildActivityStore<TummyTime>>();
            var illnessStore = _containerLocator.Container.Resolve<IChildActivityStore<Illness>>();

            // The milk bank manager is looked up for the currently selected family, which
            // ConfigureUserFamilyChild set to the demo family.
            var milkBankManager = ViewModelLocator.GetMilkBankStateManager(GlobalSettings.AppSettings.SelectedFamily.FamilyId);

            // Milk bank and pumping pull in each other and bottle feeding. Each missing item is
            // appended to the favorites with the next rank, and its flag is set, so the seeding
            // below produces data for all three.
            if (_hasMilkBank || _hasPumping)
            {
                if (!_hasBottle)
                {
                    _hasBottle = true;
                    favorites.Add(new MenuItemPart { MenuItemId = ValidMenuItems.BottleFeeding, Rank = favorites.Count + 1 });
                }
                if (!_hasPumping)
                {
                    _hasPumping = true;
                    favorites.Add(new MenuItemPart { MenuItemId = ValidMenuItems.Pumping, Rank = favorites.Count + 1 });
                }
                if (!_hasMilkBank)
                {
                    _hasMilkBank = true;
                    favorites.Add(new MenuItemPart { MenuItemId = ValidMenuItems.MilkBank, Rank = favorites.Count + 1 });
                }
            }
            
            // now and today are captured once, so every day of the loop uses the same reference
            // time.
            var now = DateTime.Now;
            var today = DateTime.Today;
            // Day 0 is today. Days 1 to 69 go back in time, giving 70 days of data.
            for (var day = 0; day < 70; day++)
            {
                var date = today.AddDays(-day);

                // For today, only activities whose fixed time has already passed are created. At
                // 10:30, for example, the pumping session (hour > 9) and the overnight sleep (hour
                // > 7) are added, but the naps are not.
                if (day == 0)
                {
                    // Hour 23 is the only hour that satisfies >= 23, so the evening bottle, diaper
                    // and illness are created only in the last hour of the day. Tummy time is
                    // created for past days only.
                    if (now.Hour >= 23)
                    {
                        CreateBottleFeeding(bottleFeedingStore, childId, today.AddHours(23), UserAccount.UseMetric);
                        CreateDiaperChange(diaperChangeStore, childId, today.AddHours(22).AddMinutes(50), DiaperChangeTypeEnum.Wet);
                        CreateIllnesses(illnessStore, childId, today.AddHours(22).AddMinutes(52));
                    }
                    if (now.Hour > 9)
                    {
                        CreatePumpingSession(pumpingStore, today.AddHours(9), UserAccount.UseMetric);
                    }
                    if (now.Hour > 7)
                    {
                        CreateOvernightSleeping(sleepingStore, childId, today);
                    }
                    if (now.Hour > 11)
                    {
                        CreateNapSleeping(sleepingStore, childId, today.AddHours(10), _randomizer.Next(28, 34));
                    }
                    if (now.Hour > 16)
                    {
                        CreateNapSleeping(sleepingStore, childId, today.AddHours(15), _randomizer.Next(42, 47));
                    }
                }
                else
                {
                    // Every past day gets the full fixed set: a 23:00 bottle, a 22:50 wet diaper,
                    // 22:53 tummy time, 09:00 pumping, the overnight sleep, and naps at 10:00 and
                    // 15:00.
                    CreateBottleFeeding(bottleFeedingStore, childId, date.AddHours(23), UserAccount.UseMetric);
                    CreateDiaperChange(diaperChangeStore, childId, date.AddHours(22).AddMinutes(50), DiaperChangeTypeEnum.Wet);
                    CreateTummyTime(tummyTimeStore, childId, date.AddHours(22).AddMinutes(53));
                    CreatePumpingSession(pumpingStore, date.AddHours(9), UserAccount.UseMetric);
                    CreateOvernightSleeping(sleepingStore, childId, date);
                    CreateNapSleeping(sleepingStore, childId, date.AddHours(10), _randomizer.Next(28, 34));
                    CreateNapSleeping(sleepingStore, childId, date.AddHours(15), _randomizer.Next(42, 47));
                }

                // Now the loop for new breast feedings and the just there diaper change and illnesses
                var breastFeedingDate = date.AddHours(2.5);
                // Tracks whether today's one bottle feeding has been added in place of a breast
                // feeding.
                var hasAddedBottle = false;
                // Starting from Right makes the first breast feeding of each day use Left.
                var lastBreastFed = BreastEnum.Right; 
                // Each slot is 1 to 30 minutes after the current base time, and the next base is 3
                // hours after that feeding. With a first draw of 10, the slot is 02:30 + 20 =
                // 02:50, and the next base becomes 05:50.
                for (int feeding = 0; feeding < 7; feeding++)
                {
                    // The Randomizer will go +1 to +30
                    var randomFeedingTime = breastFeedingDate.AddMinutes(30 - _randomizer.Next(0, 30));

                    // Current day, not supposed to be in this future, continue this loop
                    if (day == 0 && randomFeedingTime > DateTime.Now)
                    {
                        // Skipping leaves breastFeedingDate unchanged, so the remaining iterations
                        // redraw from the same base. Once the slots reach the present, today's
                        // feedings stop there.
                        continue;
                    }

                    // On today only, the first slot that is not in the future produces a bottle
                    // feeding at now minus 2 h 54 min instead of a breast feeding. That slot does
                    // not advance the base time.
                    if (day == 0 && !hasAddedBottle)
                    {
                        CreateBottleFeeding(bottleFeedingStore, childId, DateTime.Now.AddHours(-2).AddMinutes(-54), UserAccount.UseMetric);
                        hasAddedBottle = true;
                    }
                    else
                    {
                        // Alternate feedings Left/Right
                        lastBreastFed = lastBreastFed == BreastEnum.Right ? BreastEnum.Left : BreastEnum.Right;
                        // For feeding indexes 0, 2, 4 and 6, the diaper change is wet and dirty.
                        // The odd indexes get a wet-only change.
                        CreateBreastFeeding(breastFeedingStore, childId, randomFeedingTime, lastBreastFed);

                        // Diaper change 10 mins before the feeding
                        CreateDiaperChange(diaperChangeStore, childId, randomFeedingTime.AddMinutes(-10),
                            feeding%2 == 0 ? DiaperChangeTypeEnum.WetAndDirty : DiaperChangeTypeEnum.Wet);

                        // Illness on the last two feedings of each day
                        if (feeding > 4)
                        {
                            CreateIllnesses(illnessStore, childId, randomFeedingTime.AddMinutes(-12));
                        }

                        // Advancing from the drawn time, not from the base time, lets each draw
                        // shift the rest of the day's schedule.
                        breastFeedingDate = randomFeedingTime.AddHours(3);
                    }
                }
            }

            // Create an Event
            ConfigureDemoEvent();

            // Milk Bank
            if (_hasMilkBank)
            {
                // Deposits are placed every third day, starting today and going back to 27 days
                // ago.
                int numberOfMilkBankDeposits = 10;
                // The freezer deposit is placed (10 + 1) * 3 = 33 days ago, before the oldest
                // deep freezer deposit.
                var initialMilkBankDepositDate = today.AddDays((numberOfMilkBankDeposits + 1) * -3);
                // One freezer deposit with an amount normalized from 200 and a 12-month expiry. It
                // is dated 33 days back, so it is older than every deep freezer deposit.
                await milkBankManager.DepositItem(new InventoryItem
                {
                    FamilyId = familyId,
                    DepositAmount = MathHelpers.NormalizeAmount(200, false, UserAccount.UseMetric),
                    IsMetric = UserAccount.UseMetric,
                    Type = InventoryTypeEnum.Individual,
                    DepositedOn = initialMilkBankDepositDate,
                    ExpiresOn = initialMilkBankDepositDate.AddMonths(12),
                    CreatedByUserId = DemoVersionGuid,
                    Location = InventoryLocationEnum.Freezer
                });

                // Ten deep freezer deposits with amounts normalized from 8, each expiring 6 months
                // after its deposit date.
                for (int i = 0; i < numberOfMilkBankDeposits; i++)
                {
                    // Deep freezer deposits fall every third day: today, 3 days ago, and so on
                    // back to 27 days ago.
                    var milkBankDepositDate = today.AddDays(-i * 3);
                    await
                        milkBankManager.DepositItem(new InventoryItem
                        {
                            FamilyId = familyId,
                            DepositAmount = MathHelpers.NormalizeAmount(8, false, UserAccount.UseMetric),
                            IsMetric = UserAccount.UseMetric,
                            Type = InventoryTypeEnum.Individual,
                            DepositedOn = milkBankDepositDate,
                            ExpiresOn = milkBankDepositDate.AddMonths(6),
                            CreatedByUserId = DemoVersionGuid,
                            Location = InventoryLocationEnum.DeepFreezer
                        });
                }

                // Edit the Milk Bank Settings:
                var milkBankSettingsStore = _containerLocator.Container.Resolve<IMilkBankSettingsStore>();
                // The family's milk bank settings are read back after the deposits. Only the entry
                // for this child is edited.
                var settings = await milkBankSettingsStore.GetMilkBankSettingsForFamily(familyId);

                // If the settings have no entry for this child, nothing is changed, but the
                // settings are still saved below.
                var childSettings = settings.ChildSettings.FirstOrDefault(c => c.ChildId == childId);
                if (childSettings != null)
                {
                    childSettings.IsGoalEnabled = true;
                    childSettings.GoalFeedWithBreastMilkUntilAgeInMonths = 6;
                    childSettings.IsOverrideMilkConsumption = true;
                    childSettings.OverrideDailyMilkConsumptionAmount = 4;
                    childSettings.IsMetricOverrideMilkConsumption = false;
                }
                
                // Saved with the second argument set to true once the child entry has been
                // updated, or unchanged when no entry was found.
                await milkBankSettingsStore.SaveAsync(settings, true);
            }
        }

        /// <summary>
        /// Each side gets its own random length of 18 to 21 minutes, stored in seconds; for
        /// example, a draw of 2 gives 20 × 60 = 1200. The time is used exactly as given, with no
        /// random offset.
        /// </summary>
        private void CreateBreastFeeding(IChildActivityStore<BreastFeeding> breastFeedingStore, Guid childId, DateTime breastFeedingDate, BreastEnum lastBreast)
        {
            if (!_hasBreast)
            {
                return;
            }

            breastFeedingStore.SaveActivity(new BreastFeeding
            {
                ChildId = childId,
                OccurredDate = breastFeedingDate,
                LeftBreastSessionLengthInSeconds = (18 + _randomizer.Next(0, 4)) * 60,
                RightBreastSessionLengthInSeconds = (18 + _randomizer.Next(0, 4)) * 60,
                LastUsedBreast = lastBreast
            }, false);
        }

        /// <summary>
        /// Fills in the event currently held by the locator's add/edit event view model and saves
        /// it. The result is a one-time bottle feeding event visible only to the user, with a
        /// 3-hour frequency.
        /// </summary>
        private void ConfigureDemoEvent()
        {
            var addEditVm = _locator.AddEditEventViewModel;
            var evt = addEditVm.Event;
            evt.MenuItem = ValidMenuItems.BottleFeeding;
            evt.Type = EventType.OneTime;
            evt.EventVisibility = EventVisibility.JustMe;
            evt.FrequencyHours = 3;
            addEditVm.Save(false, true);
        }

        /// <summary>
        /// Every bottle feeding holds one breast-milk content item: 60 in metric or 2 otherwise.
        /// Its time is shifted by -2 to +3 minutes.
        /// </summary>
        private void CreateBottleFeeding(IChildActivityStore<BottleFeeding> bottleFeedingStore, Guid childId, DateTime occurredDate, bool useMetric)
        {
            if (!_hasBottle)
            {
                return;
            }

            var feeding = new BottleFeeding
            {
                ChildId = childId,
                OccurredDate = occurredDate.AddMinutes(_newDateTimeOffset),

            };
            feeding.ContentItems.Add(new BottleFeedingContent
            {
                Amount = useMetric ? 60 : 2,
                IsMetric = useMetric,
                Contents = _breastMilkString
            });

            bottleFeedingStore.SaveActivity(feeding, true);
        }

        /// <summary>
        /// Only wet-and-dirty changes get the color taken from the resource list. Wet-only changes
        /// store an empty color string.
        /// </summary>
        private void CreateDiaperChange(IChildActivityStore<DiaperChange> diaperChangeStore, Guid childId, DateTime occurredDate, DiaperChangeTypeEnum changeType)
        {
            if (!_hasDiaper)
            {
                return;
            }
                
            diaperChangeStore.SaveActivity(new DiaperChange
            {
                ChildId = childId,
                OccurredDate = occurredDate.AddMinutes(_newDateTimeOffset),
                Type = changeType,
                Color = changeType == DiaperChangeTypeEnum.WetAndDirty ? _yellowWithSeedsString : string.Empty
            }, true);
        }

        /// <summary>
        /// The pumping session is filed under the demo family Guid, which is the same value
        /// assigned to Child.FamilyId. Each side records 75 (metric) or 2.5 (non-metric) over 600
        /// seconds.
        /// </summary>
        private void CreatePumpingSession(IFamilyActivityStore<Pumping> pumpingStore, DateTime occurredDate, bool useMetric)
        {
            if (!_hasPumping)
            {
                return;
            }
            
            pumpingStore.SaveActivity(new Pumping
            {
                FamilyId = DemoVersionGuid,
                OccurredDate = occurredDate.AddMinutes(_newDateTimeOffset),
                LeftAmount = useMetric ? 75 : 2.5M,
                RightAmount = useMetric ? 75 : 2.5M,
                LeftSessionLengthInSeconds = 600,
                RightSessionLengthInSeconds = 600,
                IsMetric = useMetric
            }, false);
        }

        /// <summary>
        /// Covers the night that ends on the given date. It starts the previous evening between
        /// 20:28 and 20:31 and ends between 06:28 and 06:31.
        /// </summary>
        private void CreateOvernightSleeping(IChildActivityStore<Sleeping> sleepingStore, Guid childId, DateTime occurredDate)
        {
            if (!_hasSleeping)
            {
                return;
            }
            
            // The three interruptions all use the hunger reason: 22:42–22:45 until 23:05–23:06 the
            // previous evening, 02:20–02:23 until 03:00–03:05, and 05:30–05:33 until 06:00–06:05.
            sleepingStore.SaveActivity(new Sleeping
            {
                ChildId = childId,
                OccurredDate = occurredDate.AddDays(-1).AddHours(20).AddMinutes(28 + _randomizer.Next(0, 4)),
                EndedAt = occurredDate.AddHours(6).AddMinutes(28 + _randomizer.Next(0, 4)),
                SleepType = SleepTypeEnum.NightSleep,
                Interruptions = new ObservableCollection<SleepingInterruption>
                {
                    new SleepingInterruption
                    {
                        Began = occurredDate.AddHours(5).AddMinutes(30 + _randomizer.Next(0, 4)),
                        Ended = occurredDate.AddHours(6).AddMinutes(_randomizer.Next(0, 6)),
                        Reasons = new ObservableCollection<string>
                        {
                            _hungryString
                        }
                    },
                    new SleepingInterruption
                    {
                        Began = occurredDate.AddHours(2).AddMinutes(20 + _randomizer.Next(0, 4)),
                        Ended = occurredDate.AddHours(3).AddMinutes(_randomizer.Next(0, 6)),
                        Reasons = new ObservableCollection<string>
                        {
                            _hungryString
                        }
                    },
                    new SleepingInterruption
                    {
                        Began = occurredDate.AddDays(-1).AddHours(22).AddMinutes(42 + _randomizer.Next(0, 4)),
                        Ended = occurredDate.AddDays(-1).AddHours(23).AddMinutes(5 + _randomizer.Next(0, 2)),
                        Reasons = new ObservableCollection<string>
                        {
                            _hungryString
                        }
                    }
                }
            }, false);
        }

        /// <summary>
        /// Naps start exactly at the given time, with no random offset. They last the given number
        /// of minutes: 28 to 33 at 10:00, and 42 to 46 at 15:00.
        /// </summary>
        private void CreateNapSleeping(IChildActivityStore<Sleeping> sleepingStore, Guid childId, DateTime occurredDate, int lengthInMins)
        {
            if (!_hasSleeping)
            {
                return;
            }
                
            sleepingStore.SaveActivity(new Sleeping
            {
                ChildId = childId,
                OccurredDate = occurredDate,
                EndedAt = occurredDate.AddMinutes(lengthInMins),
                SleepType = SleepTypeEnum.Nap
            }, false);
        }

        /// <summary>
        /// Each session is 4 minutes long, 1 minute of it head-up. Its time is shifted by -2 to +3
        /// minutes.
        /// </summary>
        private void CreateTummyTime(IChildActivityStore<TummyTime> tummyTimeStore, Guid childId, DateTime occurredDate)
        {
            if (!_hasTummyTime)
            {
                return;
            }
                
            tummyTimeStore.SaveActivity(new TummyTime
            {
                ChildId = childId,
                OccurredDate = occurredDate.AddMinutes(_newDateTimeOffset),
                SessionLengthInSeconds = 240,
                HeadUpSessionLengthInSeconds = 60
            }, true);
        }

        /// <summary>
        /// Uses the first entry of the medication list and the first entry of the condition list.
        /// Each illness records a 5 ml dose.
        /// </summary>
        private void CreateIllnesses(IChildActivityStore<Illness> illnessStore, Guid childId, DateTime occurredDate)
        {
            if (!_hasIllness)
            {
                return;
            }

            var medication = StringHelpers.ExtractListFromDelimetedResx(Locale_DefaultReferenceData.Medications)[0];
            var condition = StringHelpers.ExtractListFromDelimetedResx(Locale_DefaultReferenceData.IllnessConditions)[0];
            
            // The temperature is 98 plus 0.7 times a draw of 1 to 4, giving 98.7, 99.4, 100.1 or
            // 100.8. It is stored with IsMetric set to false.
            illnessStore.SaveActivity(new Illness
            {
                ChildId = childId,
                OccurredDate = occurredDate.AddMinutes(_newDateTimeOffset),
                Temperature = 98M + (_randomizer.Next(1, 5) * 0.7M),
                IsMetric = false,
                Conditions =
                {
                    condition
                },
                MedicationUsages =
                {
                    new MedicationUsage
                    {
                        Medication = medication,
                        DosageAmount = 5M,
                        DosageType = "ml"
                    }
                }
            }, true);
        }

        #region Seed Data Vars
        /// <summary>
        /// These flags are set at the start of ConfigureDemoData and read by the Create helpers.
        /// Their values remain from the last call.
        /// </summary>
        private bool _hasBottle;
        private bool _hasBreast;
        private bool _hasDiaper;
        private bool _hasPumping;
        private bool _hasSleeping;
        private bool _hasSolidFood;
        private bool _hasTummyTime;
        private bool _hasIllness;
        private bool _hasMilkBank;

        /// <summary>
        /// One shared Random instance supplies every random time offset, duration and temperature
        /// in the seed data.
        /// </summary>
        private Random _randomizer = new Random();
        
        /// <summary>
        /// These strings are filled from resources in ConfigureDemoData and stay null until that
        /// runs.
        /// </summary>
        private string _yellowWithSeedsString;
        private string _breastMilkString;
        private string _hungryString;
        #endregion
    }
}
