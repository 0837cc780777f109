/*
 * Builds and caches the care, milk bank and event screen view models on this partial locator, each
 * in a backing field that stays empty until its property is first read. Each getter resolves its
 * dependencies from ContainerLocator.Container and passes in ReferenceDataViewModels lists and
 * store settings. Each setter disposes the instance it replaces, so assigning null discards a view
 * model and the next read builds a fresh one. The pumping and milk bank view models need a
 * selected family and share one IMilkBankStateManager per family id, cached in a static map that
 * outlives any one locator instance.
 */
using System;
using System.Collections.Concurrent;
using System.ComponentModel;
using System.Linq;
using FenraVel.Common.PCL.Contracts.Services.Notification;
using FenraVel.Common.PCL.Contracts.Services.Serializer;
using FenraVel.Common.PCL.ViewModels.BabyCare;
using FenraVel.Common.PCL.ViewModels.DailyActivity;
using FenraVel.Common.PCL.ViewModels.Events;
using FenraVel.Common.PCL.ViewModels.MilkBank;
using FenraVel.Common.PCL.ViewModels.Reporting.Data;
using FenraVel.Common.PCL.ViewModels.Reporting.Service;
using FenraVel.Common.Services;
using FenraVel.Contracts.Services.Stores.InProcessActivity;
using FenraVel.DataServiceClient;
using FenraVel.Common.PCL.Contracts.Services.Stores;
using FenraVel.Common.PCL.Common.Services.Event.Components.ActivityEventHelper.Contracts;
using FenraVel.Common.PCL.Common.Services.Event.Contracts;
using FenraVel.Common.PCL.Common.Services.Store.Event.Contracts;
using FenraVel.Common.PCL.Common.Services.Store.MilkBank;
using FenraVel.Common.PCL.Common.Services.Store.Settings;
using FenraVel.ViewModels.BabyCare;
using FenraVel.ViewModels.DailyActivity;
using FenraVel.Models.Enums;
using FenraVel.Contracts.Services.Navigation;
using FenraVel.Contracts.Services.Stores.Activity;
using FenraVel.Models.DailyActivity;
using FenraVel.Models.Setting.DataStore;
using MenuItem = FenraVel.Models.Setting.MenuItem;

namespace FenraVel.ViewModels
{
    public partial class ViewModelLocator: INotifyPropertyChanged
    {
        #region View Models        
        /// <summary>
        /// Breast feeding screen model, built on first read and reused until the property is
        /// reassigned.
        /// </summary>
        public BreastFeedingViewModel BreastFeedingViewModel
        {
            get
            {
                // The child activity store is resolved with whatever
                // GetCurrentChildActivityStoreSettings returns at build time, so a cached instance
                // keeps that store until the property is reset. The in-process store holds an
                // InProcessBreastFeeding session that is later stored as a BreastFeeding record.
                return _breastFeedingViewModel ?? (_breastFeedingViewModel =
                    new BreastFeedingViewModel(ContainerLocator.Container.Resolve<INavigationService>(),
                        ContainerLocator.Container.Resolve<IChildActivityStore<BreastFeeding>, ChildActivityStoreSettings>(GetCurrentChildActivityStoreSettings()),ContainerLocator.Container.Resolve<IInProcessChildActivityStore<FenraVel.Models.InProcessActivity.InProcessBreastFeeding, BreastFeeding>>(),
                        ContainerLocator.Container.Resolve<IAppDependencyHelper>()));
            }
            set
            {
                // The old instance is disposed before the new value is stored, whether the new
                // value is null or another view model, and the getter never disposes anything
                // itself.
                if (_breastFeedingViewModel != null) _breastFeedingViewModel.Dispose();
                _breastFeedingViewModel = value;
            }
        }

        /// <summary>
        /// Diaper change screen model, with no in-process store because a change is logged as a
        /// single entry rather than a timed session.
        /// </summary>
        public DiaperChangeViewModel DiaperChangeViewModel
        {
            get
            {
                // The three reference lists are read from ReferenceDataViewModels only when the
                // instance is first built, so later replacements of those properties are not seen
                // by a cached view model.
                return _diaperChangeViewModel ?? (_diaperChangeViewModel =
                    new DiaperChangeViewModel(ContainerLocator.Container.Resolve<INavigationService>(),
                        ContainerLocator.Container.Resolve<IChildActivityStore<DiaperChange>, ChildActivityStoreSettings>(GetCurrentChildActivityStoreSettings()),
                        ReferenceDataViewModels.DiaperChangeAmounts, ReferenceDataViewModels.DiaperChangeColors, ReferenceDataViewModels.DiaperChangeConsistencies));
            }
            set
            {
                if (_diaperChangeViewModel != null) _diaperChangeViewModel.Dispose();
                _diaperChangeViewModel = value;
            }
        }

        /// <summary>
        /// Pumping is a family activity rather than a child activity, so it is tied to the selected
        /// family and to that family's milk bank state.
        /// </summary>
        public PumpingViewModel PumpingViewModel
        {
            get
            {
                // The selected family is read on every call, not only when the instance is first
                // built.
                var familyId = Common.Services.GlobalSettings.AppSettings.SelectedFamily?.FamilyId;
                // The check runs before the cached field is read, so with no family selected this
                // returns null even when an instance is cached, and that instance is neither
                // disposed nor cleared.
                if (!familyId.HasValue) return null;

                // GetMilkBankStateManager returns the same manager that the milk bank view models
                // get for this family, so pumping and milk bank screens share one inventory state.
                return _pumpingViewModel ?? (_pumpingViewModel =
                           new PumpingViewModel(ContainerLocator.Container.Resolve<INavigationService>(),
                               ContainerLocator.Container.Resolve<IFamilyActivityStore<Pumping>>(),ContainerLocator.Container.Resolve<IInProcessFamilyActivityStore<FenraVel.Models.InProcessActivity.InProcessPumping,Pumping>>(),
                               ContainerLocator.Container.Resolve<IDevicePermissionService>(),
                               GetMilkBankStateManager(familyId.Value)));
            }
            set
            {
                // Disposes the old instance; a MilkBankDepositViewModel built earlier still holds
                // the reference it was given.
                if (_pumpingViewModel != null) _pumpingViewModel.Dispose();
                _pumpingViewModel = value;
            }
        }

        /// <summary>
        /// Solid food screen model, built once with reaction, food type and amount lists and no
        /// in-process store.
        /// </summary>
        public SolidFoodFeedingViewModel SolidFoodFeedingViewModel
        {
            get
            {
                // ReferenceDataViewModels is read here, so it has to be populated before this
                // property is first read.
                return _solidFoodFeedingViewModel ?? (_solidFoodFeedingViewModel =
                    new SolidFoodFeedingViewModel(ContainerLocator.Container.Resolve<INavigationService>(),
                        ContainerLocator.Container.Resolve<IChildActivityStore<SolidFoodFeeding>, ChildActivityStoreSettings>(GetCurrentChildActivityStoreSettings()),
                    ReferenceDataViewModels.Reactions, ReferenceDataViewModels.SolidFoodTypes, ReferenceDataViewModels.SolidFoodAmounts));
            }
            set
            {
                if (_solidFoodFeedingViewModel != null) _solidFoodFeedingViewModel.Dispose();
                _solidFoodFeedingViewModel = value;
            }
        }

        /// <summary>
        /// Sleeping screen model with an in-process store for a sleep session that is still
        /// running.
        /// </summary>
        public SleepingViewModel SleepingViewModel
        {
            get
            {
                // The interruption reasons list is the only reference data this view model takes.
                return _sleepingViewModel ?? (_sleepingViewModel =
                    new SleepingViewModel(ContainerLocator.Container.Resolve<INavigationService>(),
                        ContainerLocator.Container.Resolve<IChildActivityStore<Sleeping>, ChildActivityStoreSettings>(GetCurrentChildActivityStoreSettings()),ContainerLocator.Container.Resolve<IInProcessChildActivityStore<FenraVel.Models.InProcessActivity.InProcessSleeping, Sleeping>>(),
                        ReferenceDataViewModels.SleepingInterruptionReasons));
            }
            set
            {
                if (_sleepingViewModel != null) _sleepingViewModel.Dispose();
                _sleepingViewModel = value;                
            }
        }

        /// <summary>
        /// Tummy time screen model, built from navigation, the child store and an in-process store,
        /// with no reference data.
        /// </summary>
        public TummyTimeViewModel TummyTimeViewModel
        {
            get
            {
                return _tummyTimeViewModel ?? (_tummyTimeViewModel =
                    new TummyTimeViewModel(ContainerLocator.Container.Resolve<INavigationService>(),
                        ContainerLocator.Container.Resolve<IChildActivityStore<TummyTime>, ChildActivityStoreSettings>(GetCurrentChildActivityStoreSettings()),
                        ContainerLocator.Container.Resolve<IInProcessChildActivityStore<FenraVel.Models.InProcessActivity.InProcessTummyTime, TummyTime>>())); 
            }
            set
            {
                if (_tummyTimeViewModel != null) _tummyTimeViewModel.Dispose();
                _tummyTimeViewModel = value;
            }
        }

        /// <summary>
        /// Crying screen model, taking crying reason and soothing technique lists.
        /// </summary>
        public CryingViewModel CryingViewModel
        {
            get
            {
                return _cryingViewModel ?? (_cryingViewModel = new CryingViewModel(
                        ContainerLocator.Container.Resolve<INavigationService>(),
                        ContainerLocator.Container.Resolve<IChildActivityStore<Crying>, ChildActivityStoreSettings>(GetCurrentChildActivityStoreSettings()),
                        ContainerLocator.Container.Resolve<IInProcessChildActivityStore<FenraVel.Models.InProcessActivity.InProcessCrying, Crying>>(),
                        ReferenceDataViewModels.CryingReasons, ReferenceDataViewModels.SoothingTechniques));
            }
            set
            {
                // The null-conditional call behaves like the explicit null checks in the setters
                // above.
                _cryingViewModel?.Dispose();
                _cryingViewModel = value;
            }
        }

        /// <summary>
        /// History across feeding types, built from navigation and the container locator.
        /// </summary>
        public AllFeedingsHistoryViewModel AllFeedingsHistoryViewModel
        {
            get
            {
                // The locator object itself is passed in rather than resolved services, so this
                // view model can resolve what it needs later.
                return _allFeedingsHistoryViewModel ?? (_allFeedingsHistoryViewModel = new AllFeedingsHistoryViewModel(
                    ContainerLocator.Container.Resolve<INavigationService>(), ContainerLocator));
            }
            set
            {
                _allFeedingsHistoryViewModel?.Dispose();
                _allFeedingsHistoryViewModel = value;
            }
        }

        /// <summary>
        /// Baby care menu screen, whose menu list is fixed when the instance is first built.
        /// </summary>
        public BabyCareMainViewModel BabyCareMainViewModel
        {
            get
            {
                // The menu filtering and lock status update run only when no instance is cached,
                // not on every read.
                if (_babyCareMainViewModel == null)
                {
                    // Keeps only BabyCare menu items and drops the Reading item, so
                    // ReadingViewModel below still exists but is not offered from this menu; for
                    // example, items of another type or with MenuItemId Reading are left out and
                    // all other BabyCare items remain.
                    var enabledMenuItems = Main.AllMenuItems.Where(i => i.MenuItemType == MenuItemTypes.BabyCare && i.MenuItemId != global::FenraVel.Contracts.Services.Stores.ApplicationSettings.ValidMenuItems.Reading).ToList();

                    // Lock status is set on the filtered items before the view model receives
                    // them, so the screen sees each item's lock state from its first display.
                    Main.UpdateMenuItemLockStatus(enabledMenuItems);

                    // The list built above is the one passed in, so later changes to
                    // Main.AllMenuItems are not picked up until this property is reset.
                    _babyCareMainViewModel = new BabyCareMainViewModel(ContainerLocator.Container.Resolve<INavigationService>(), enabledMenuItems);
                }

                return _babyCareMainViewModel;
            }
            set
            {
                _babyCareMainViewModel?.Dispose();
                _babyCareMainViewModel = value;
            }
        }

        /// <summary>
        /// Bath time screen model; it takes the bath product reference view model and has no
        /// in-process store.
        /// </summary>
        public BathTimeViewModel BathTimeViewModel
        {
            get
            {
                return _bathTimeViewModel ?? (_bathTimeViewModel = new BathTimeViewModel(
                           ContainerLocator.Container.Resolve<INavigationService>(),
                           ContainerLocator.Container.Resolve<IChildActivityStore<FenraVel.Models.BabyCare.BathTime>, ChildActivityStoreSettings>(GetCurrentChildActivityStoreSettings()),
                           ReferenceDataViewModels.BathProductViewModel));
            }
            set
            {
                _bathTimeViewModel?.Dispose();
                _bathTimeViewModel = value;
            }
        }

        /// <summary>
        /// Massage screen model, built like bath time with the massage product reference view
        /// model.
        /// </summary>
        public MassageViewModel MassageViewModel
        {
            get
            {
                return _massageViewModel ?? (_massageViewModel = new MassageViewModel(
                           ContainerLocator.Container.Resolve<INavigationService>(),
                           ContainerLocator.Container.Resolve<IChildActivityStore<FenraVel.Models.BabyCare.Massage>, ChildActivityStoreSettings>(GetCurrentChildActivityStoreSettings()),
                           ReferenceDataViewModels.MassageProductViewModel
                   ));
            }
            set
            {
                _massageViewModel?.Dispose();
                _massageViewModel = value;
            }
        }

        /// <summary>
        /// Nail clipping screen model, built from navigation and the child activity store alone.
        /// </summary>
        public NailClippingViewModel NailClippingViewModel
        {
            get
            {
                return _nailClippingViewModel ?? (_nailClippingViewModel = new NailClippingViewModel(
                           ContainerLocator.Container.Resolve<INavigationService>(),
                           ContainerLocator.Container.Resolve<IChildActivityStore<FenraVel.Models.BabyCare.NailClipping>, ChildActivityStoreSettings>(GetCurrentChildActivityStoreSettings())));
            }
            set
            {
                _nailClippingViewModel?.Dispose();
                _nailClippingViewModel = value;
            }
        }

        /// <summary>
        /// Playtime screen model with an in-process store for a running session and a list of
        /// playtime types.
        /// </summary>
        public PlaytimeViewModel PlaytimeViewModel
        {
            get
            {
                return _playtimeViewModel ?? (_playtimeViewModel = new PlaytimeViewModel(
                           ContainerLocator.Container.Resolve<INavigationService>(),
                           ContainerLocator.Container.Resolve<IChildActivityStore<FenraVel.Models.BabyCare.Playtime>, ChildActivityStoreSettings>(GetCurrentChildActivityStoreSettings()),
                           ContainerLocator.Container.Resolve<IInProcessChildActivityStore<FenraVel.Models.InProcessActivity.InProcessPlaytime, FenraVel.Models.BabyCare.Playtime>>(),
                           ReferenceDataViewModels.PlaytimeTypes));
            }
            set
            {
                _playtimeViewModel?.Dispose();
                _playtimeViewModel = value;
            }
        }

        /// <summary>
        /// Oral care screen model with an in-process store and no reference data.
        /// </summary>
        public OralCareViewModel OralCareViewModel
        {
            get
            {
                return _oralCareViewModel ?? (_oralCareViewModel = new OralCareViewModel(
                           ContainerLocator.Container.Resolve<INavigationService>(),
                           ContainerLocator.Container.Resolve<IChildActivityStore<FenraVel.Models.BabyCare.OralCare>, ChildActivityStoreSettings>(GetCurrentChildActivityStoreSettings()),ContainerLocator.Container.Resolve<IInProcessChildActivityStore<FenraVel.Models.InProcessActivity.InProcessOralCare,FenraVel.Models.BabyCare.OralCare>>()));
            }
            set
            {
                _oralCareViewModel?.Dispose();
                _oralCareViewModel = value;
            }
        }

        /// <summary>
        /// Outdoor screen model with an in-process store and the list of carriers.
        /// </summary>
        public OutdoorViewModel OutdoorViewModel
        {
            get
            {
                return _outdoorViewModel ?? (_outdoorViewModel = new OutdoorViewModel(
                           ContainerLocator.Container.Resolve<INavigationService>(),
                           ContainerLocator.Container.Resolve<IChildActivityStore<FenraVel.Models.BabyCare.Outdoor>, ChildActivityStoreSettings>(GetCurrentChildActivityStoreSettings()),
                           ContainerLocator.Container.Resolve<IInProcessChildActivityStore<FenraVel.Models.InProcessActivity.InProcessOutdoor, FenraVel.Models.BabyCare.Outdoor>>(),
                           ReferenceDataViewModels.OutdoorCarriers));
            }
            set
            {
                _outdoorViewModel?.Dispose();
                _outdoorViewModel = value;
            }
        }

        /// <summary>
        /// Reading screen model; it can be built even though the baby care menu above leaves its
        /// item out.
        /// </summary>
        public ReadingViewModel ReadingViewModel
        {
            get
            {
                return _readingViewModel ?? (_readingViewModel = new ReadingViewModel(
                           ContainerLocator.Container.Resolve<INavigationService>(),
                           ContainerLocator.Container.Resolve<IChildActivityStore<FenraVel.Models.BabyCare.Reading>, ChildActivityStoreSettings>(GetCurrentChildActivityStoreSettings()),
                           ContainerLocator.Container.Resolve<IInProcessChildActivityStore<FenraVel.Models.InProcessActivity.InProcessReading, FenraVel.Models.BabyCare.Reading>>(),
                           ReferenceDataViewModels.ReadingBookTitles));
            }
            set
            {
                _readingViewModel?.Dispose();
                _readingViewModel = value;
            }
        }

        /// <summary>
        /// Returns the single state manager for a family, creating it on first request, and is
        /// static so every locator and view model in the process shares the same map.
        /// </summary>
        public static IMilkBankStateManager GetMilkBankStateManager(Guid familyId)
        {
            IMilkBankStateManager stateManager;

            // The lock makes the lookup and the insert one step, so two callers asking for the
            // same new family id get one manager instead of two.
            lock (_milkBankStateManagers)
            {
                // Only a miss builds a manager; a hit returns the cached one even if the user
                // account or metric setting has changed since it was created.
                if (!_milkBankStateManagers.TryGetValue(familyId, out stateManager))
                {
                    // User id and UseMetric are read once here and fixed for this manager. The
                    // sync engine is passed as a lambda, so GlobalServices.SyncEngine is read each
                    // time the manager calls it, not at creation.
                    stateManager = new MilkBankStateManager(
                        Common.Services.GlobalSettings.AppSettings.UserAccount.UserId, familyId,
                        Common.Services.GlobalSettings.AppSettings.UserAccount.UseMetric,
                        ContainerLocator.Container.Resolve<IFamilyEntityStore<FenraVel.Models.MilkBank.InventoryItem>, Guid>(familyId),
                        ContainerLocator.Container.Resolve<IFamilyEntityStore<FenraVel.Models.MilkBank.Transfer>, Guid>(familyId),
                        ContainerLocator.Container.Resolve<IFamilyEntityStore<FenraVel.Models.MilkBank.Withdrawal>, Guid>(familyId),
                        ContainerLocator.Container.Resolve<IMilkBankSettingsStore>(),
                        () => Common.Services.GlobalServices.SyncEngine);
                    // Caching by family id means that, for example, the deposit and transfer
                    // screens for the same family both read and change one inventory state.
                    _milkBankStateManagers[familyId] = stateManager;
                }
            }

            return stateManager;
        }

        /// <summary>
        /// Empties the per-family cache so the next GetMilkBankStateManager call for a family
        /// builds a new manager.
        /// </summary>
        public static void ClearMilkBankStateManagers()
        {
            // Only the map entries are removed, outside the lock used above. View models already
            // built keep the managers they were given until their properties are reset.
            _milkBankStateManagers.Clear();
        }

        /// <summary>
        /// Builds a new goal manager on every call, with nothing cached, so the main and goal
        /// screens each get their own goal manager over the same state manager.
        /// </summary>
        private MilkBankGoalManager GetMilkBankGoalManager(IMilkBankStateManager stateManager, Guid familyId)
        {
            // Navigation comes from the _navigationService field here, while most getters in this
            // file resolve INavigationService from the container.
            return new MilkBankGoalManager(_navigationService, stateManager, ContainerLocator.Container.Resolve<IMilkBankSettingsStore>(),
                ContainerLocator.Container.Resolve<IReportDataService<ReportData>>(),
                ContainerLocator.Container.Resolve<IFamilySettingsStore>(),
                familyId, Common.Services.GlobalSettings.AppSettings.UserAccount.UseMetric);
        }

        /// <summary>
        /// Milk bank overview screen, built only when a family is selected.
        /// </summary>
        public MilkBankMainViewModel MilkBankMainViewModel
        {
            get
            {
                if (_milkBankMainViewModel == null)
                {
                    // The family is read only while no instance is cached; once built, this
                    // returns the cached view model even if the selection later changes or is
                    // cleared.
                    var familyId = Common.Services.GlobalSettings.AppSettings.SelectedFamily?.FamilyId;
                    // Without a selected family nothing is built and null is returned, so the next
                    // read tries again.
                    if (!familyId.HasValue) return null;
                    // The same state manager is passed to the view model and to its goal manager
                    // so both work on one inventory state.
                    var stateManager = GetMilkBankStateManager(familyId.Value);
                    _milkBankMainViewModel = new MilkBankMainViewModel(ContainerLocator.Container.Resolve<INavigationService>(), stateManager, GetMilkBankGoalManager(stateManager, familyId.Value));
                }

                return _milkBankMainViewModel;
            }
            set
            {
                _milkBankMainViewModel?.Dispose();
                _milkBankMainViewModel = value;
            }
        }

        /// <summary>
        /// Milk bank settings screen, built from the settings, report data and family settings
        /// stores; it does not use a state manager.
        /// </summary>
        public MilkBankSettingsViewModel MilkBankSettingsViewModel
        {
            get
            {
                if (_milkBankSettingsViewModel == null)
                {
                    // AppSettings is read once and used for both the family id and UseMetric.
                    var settings = Common.Services.GlobalSettings.AppSettings;
                    var familyId = settings.SelectedFamily?.FamilyId;
                    // Like the other milk bank getters, this returns null and caches nothing when
                    // no family is selected.
                    if (!familyId.HasValue) return null;
                    _milkBankSettingsViewModel = new MilkBankSettingsViewModel(ContainerLocator.Container.Resolve<INavigationService>(),  ContainerLocator.Container.Resolve<IMilkBankSettingsStore>(),
                        ContainerLocator.Container.Resolve<IReportDataService<ReportData>>(), ContainerLocator.Container.Resolve<IFamilySettingsStore>(),
                        familyId.Value, settings.UserAccount.UseMetric);
                }

                return _milkBankSettingsViewModel;
            }
            set
            {
                _milkBankSettingsViewModel?.Dispose();
                _milkBankSettingsViewModel = value;
            }
        }

        /// <summary>
        /// Goal screen, built like the overview with a shared state manager and a new goal manager.
        /// </summary>
        public MilkBankGoalViewModel MilkBankGoalViewModel
        {
            get
            {
                if (_milkBankGoalViewModel == null)
                {
                    var familyId = Common.Services.GlobalSettings.AppSettings.SelectedFamily?.FamilyId;
                    if (!familyId.HasValue) return null;
                    var stateManager = GetMilkBankStateManager(familyId.Value);
                    // GetMilkBankGoalManager returns a new instance, so this goal manager is not
                    // the one held by MilkBankMainViewModel.
                    _milkBankGoalViewModel = new MilkBankGoalViewModel(ContainerLocator.Container.Resolve<INavigationService>(), stateManager, GetMilkBankGoalManager(stateManager, familyId.Value));
                }

                return _milkBankGoalViewModel;
            }
            set
            {
                _milkBankGoalViewModel?.Dispose();
                _milkBankGoalViewModel = value;
            }
        }

        /// <summary>
        /// Deposit screen, which needs the user account, the family id, the family state manager
        /// and pumping data.
        /// </summary>
        public MilkBankDepositViewModel MilkBankDepositViewModel
        {
            get
            {
                if (_milkBankDepositViewModel == null)
                {
                    var familyId = Common.Services.GlobalSettings.AppSettings.SelectedFamily?.FamilyId;
                    if (!familyId.HasValue) return null;
                    // Passing PumpingViewModel reads that property, which builds the pumping view
                    // model if it is not cached; since both use the same family id, they share one
                    // state manager.
                    _milkBankDepositViewModel = new MilkBankDepositViewModel(ContainerLocator.Container.Resolve<INavigationService>(),
                        Common.Services.GlobalSettings.AppSettings.UserAccount,
                        familyId.Value, GetMilkBankStateManager(familyId.Value), 
                        ContainerLocator.Container.Resolve<IMilkBankSettingsStore>(), PumpingViewModel, 
                        ContainerLocator.Container.Resolve<IFamilyActivityStore<FenraVel.Models.DailyActivity.Pumping>>());
                }

                return _milkBankDepositViewModel;
            }
            set
            {
                _milkBankDepositViewModel?.Dispose();
                _milkBankDepositViewModel = value;
            }
        }

        /// <summary>
        /// Transfer screen, built from navigation and the family's shared state manager.
        /// </summary>
        public MilkBankTransferViewModel MilkBankTransferViewModel
        {
            get
            {
                if (_milkBankTransferViewModel == null)
                {
                    var familyId = Common.Services.GlobalSettings.AppSettings.SelectedFamily?.FamilyId;
                    if (!familyId.HasValue) return null;
                    // The state manager is fetched, or created, only when this view model is first
                    // built.
                    _milkBankTransferViewModel = new MilkBankTransferViewModel(ContainerLocator.Container.Resolve<INavigationService>(), GetMilkBankStateManager(familyId.Value));
                }

                return _milkBankTransferViewModel;
            }
            set
            {
                _milkBankTransferViewModel?.Dispose();
                _milkBankTransferViewModel = value;
            }
        }

        /// <summary>
        /// Withdrawal screen, built the same way as the transfer screen.
        /// </summary>
        public MilkBankWithdrawalViewModel MilkBankWithdrawalViewModel
        {
            get
            {
                if (_milkBankWithdrawalViewModel == null)
                {
                    var familyId = Common.Services.GlobalSettings.AppSettings.SelectedFamily?.FamilyId;
                    if (!familyId.HasValue) return null;
                    _milkBankWithdrawalViewModel = new MilkBankWithdrawalViewModel(ContainerLocator.Container.Resolve<INavigationService>(), GetMilkBankStateManager(familyId.Value));
                }

                return _milkBankWithdrawalViewModel;
            }
            set
            {
                _milkBankWithdrawalViewModel?.Dispose();
                _milkBankWithdrawalViewModel = value;
            }
        }

        /// <summary>
        /// Inventory view and select screen, built over the family's shared state manager.
        /// </summary>
        public MilkBankViewSelectInventoryViewModel MilkBankViewSelectInventoryViewModel
        {
            get
            {
                if (_milkBankViewSelectInventoryViewModel == null)
                {
                    var familyId = Common.Services.GlobalSettings.AppSettings.SelectedFamily?.FamilyId;
                    if (!familyId.HasValue) return null;
                    _milkBankViewSelectInventoryViewModel = new MilkBankViewSelectInventoryViewModel(ContainerLocator.Container.Resolve<INavigationService>(), GetMilkBankStateManager(familyId.Value));
                }

                return _milkBankViewSelectInventoryViewModel;
            }
            set
            {
                _milkBankViewSelectInventoryViewModel?.Dispose();
                _milkBankViewSelectInventoryViewModel = value;
            }
        }

        /// <summary>
        /// Transfer history screen; it reads transfers through the same state manager that the
        /// transfer screen updates.
        /// </summary>
        public MilkBankTransferHistoryViewModel MilkBankTransferHistoryViewModel
        {
            get
            {
                if (_milkBankTransferHistoryViewModel == null)
                {
                    var familyId = Common.Services.GlobalSettings.AppSettings.SelectedFamily?.FamilyId;
                    if (!familyId.HasValue) return null;
                    _milkBankTransferHistoryViewModel = new MilkBankTransferHistoryViewModel(ContainerLocator.Container.Resolve<INavigationService>(),
                        GetMilkBankStateManager(familyId.Value));
                }

                return _milkBankTransferHistoryViewModel;
            }
            set
            {
                _milkBankTransferHistoryViewModel?.Dispose();
                _milkBankTransferHistoryViewModel = value;
            }
        }

        /// <summary>
        /// Withdrawal history screen, using the same shared state manager as the withdrawal screen.
        /// </summary>
        public MilkBankWithdrawalHistoryViewModel MilkBankWithdrawalHistoryViewModel
        {
            get
            {
                if (_milkBankWithdrawalHistoryViewModel == null)
                {
                    var familyId = Common.Services.GlobalSettings.AppSettings.SelectedFamily?.FamilyId;
                    if (!familyId.HasValue) return null;
                    _milkBankWithdrawalHistoryViewModel = new MilkBankWithdrawalHistoryViewModel(ContainerLocator.Container.Resolve<INavigationService>(),
                        GetMilkBankStateManager(familyId.Value));
                }

                return _milkBankWithdrawalHistoryViewModel;
            }
            set
            {
                _milkBankWithdrawalHistoryViewModel?.Dispose();
                _milkBankWithdrawalHistoryViewModel = value;
            }
        }

        /// <summary>
        /// Event list screen, which receives this locator along with the event and reminder stores.
        /// </summary>
        public ManageEventsViewModel ManageEventsViewModel
        {
            get
            {
                // Passing this lets the view model reach other locator properties, such as the
                // event detail or edit screens, through the same cached instances.
                return _manageEventsViewModel ?? (_manageEventsViewModel =
                           new ManageEventsViewModel(_navigationService, this,ContainerLocator.Container.Resolve<IEventStore>(),
                               ContainerLocator.Container.Resolve<IReminderStore>(),
                               ContainerLocator.Container.Resolve<IActivityEventHelperFactory>(),
                               ContainerLocator.Container.Resolve<IAppDependencyHelper>()));
            }
            set
            {
                if (_manageEventsViewModel != null) _manageEventsViewModel.Dispose();
                _manageEventsViewModel = value;
            }
        }

        /// <summary>
        /// Event detail screen; it also receives this locator and the activity event helper
        /// factory.
        /// </summary>
        public EventDetailsViewModel EventDetailsViewModel
        {
            get
            {
                return _eventDetailsViewModel ?? (_eventDetailsViewModel =
                           new EventDetailsViewModel(_navigationService, this,
                               ContainerLocator.Container.Resolve<IActivityEventHelperFactory>(),
                               ContainerLocator.Container.Resolve<IAppDependencyHelper>()));
            }
            set
            {
                _eventDetailsViewModel?.Dispose();
                _eventDetailsViewModel = value;
            }
        }

        /// <summary>
        /// Add and edit event screen, given the list of menu items that an event can refer to.
        /// </summary>
        public AddEditEventViewModel AddEditEventViewModel
        {
            get
            {
                // GetAllAvailableMenuItems is called only when the instance is built, so the menu
                // list stays fixed until this property is reset.
                return _addEditEventViewModel ?? (_addEditEventViewModel =
                    new AddEditEventViewModel(_navigationService, GetAllAvailableMenuItems(),ContainerLocator.Container.Resolve<IEventStore>(),
                        ContainerLocator.Container.Resolve<IReminderStore>(),
                        ContainerLocator.Container.Resolve<IDevicePermissionService>(),
                        ContainerLocator.Container.Resolve<ISerializer>()));
            }
            // Setting this to null disposes the editor, and the next read builds it again with a
            // freshly fetched menu list.
            set
            {
                _addEditEventViewModel?.Dispose();
                _addEditEventViewModel = value;
            }
        }
        #endregion
    }
}
