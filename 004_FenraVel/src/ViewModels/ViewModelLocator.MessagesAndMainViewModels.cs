/*
 * Wires application-wide Messenger messages to their reactions and exposes lazily built view
 * models to the rest of the app. RegisterGlobalMessages subscribes this locator to each message
 * type; each handler navigates, runs a sync, refreshes reminder notifications, or replaces a view
 * model before showing its page. Most properties build their view model from ContainerLocator on
 * first read and cache it in a field. Their setters dispose the cached instance, so assigning null
 * makes the next read build a fresh one. Several handlers rely on that pattern: they assign null,
 * then read the property again to get a clean instance. The handlers and properties share the
 * backing fields, the _isLoadingGlance flag and GlobalSettings.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using GalaSoft.MvvmLight.Messaging;
using FenraVel.Common.Services;
using FenraVel.Contracts.Services.Stores.ApplicationSettings;
using FenraVel.Models.Enums;
using FenraVel.Models.Setting.DataStore;

using FenraVel.Contracts.Services.Navigation;
using FenraVel.Resx;
using FenraVel.ViewModels.DailyActivity;
using FenraVel.ViewModels.Health;
using FenraVel.ViewModels.Settings.StartUp;
using FenraVel.Models.Setting;
using FenraVel.Common.PCL.Common.Services.Store.MilkBank;
using FenraVel.Common.PCL.ViewModels.Messages;
using System.Collections.Generic;
using FenraVel.Common.PCL.ViewModels.Reporting.Data;
using FenraVel.Common.PCL.ViewModels.Reporting.Service;
using FenraVel.Common.PCL.Common.Services.Store.Settings;
using FenraVel.Common.PCL.ViewModels;
using FenraVel.Common.PCL.ViewModels.Health;
using FenraVel.Models.Health;
using FenraVel.Models.DailyActivity;
using FenraVel.Common.PCL.ViewModels.Settings.StartUp;
using FenraVel.Common.PCL.Common.Services.Event.Contracts;
using FenraVel.ViewModels.Main;
using FenraVel.Common.PCL.ViewModels.Main;
using FenraVel.Common.PCL.ViewModels.Settings.Migration;
using FenraVel.Common.PCL.Common.Services.Event.Components.ActivityEventHelper.Contracts;
using System.Threading.Tasks;

namespace FenraVel.ViewModels
{
    public partial class ViewModelLocator : INotifyPropertyChanged
    {
		#region Global Message Registration

		/// <summary>
		/// Each handler is registered with this locator as recipient, so handlers only run for
		/// messages sent after this method has run. Handlers written as async lambdas become async
		/// void Action delegates, so Send returns to its caller at their first await and does not
		/// wait for the work to finish.
		/// </summary>
		private void RegisterGlobalMessages()
        {
			// Export Activity Data Message
			Messenger.Default.Register<Messages.ExportActivityDataMessage>(this, message =>
			{
				// Set ViewModel
				ExportActivityViewModel = message.ViewModel;

                // Navigate
                _navigationService.NavigateToAsync(FenraVel.Common.Services.GlobalConstants.Pages.Reporting.ExportActivityDataPage);
			});

			// Init System Message
			Messenger.Default.Register<InitSystemMessage>(this, message =>
			{
				// The flag is cleared before InitializeSystem runs, so any code that reads it
				// during initialization sees the system as not yet initialized.
				GlobalSettings.IsInitialized = false;

                // Init
                StartViewModel.InitializeSystem(message.IsFirstTimeLaunching, message.SourceAction);
			});

			// Verify Selected Family and Child Message
			Messenger.Default.Register<VerifySelectedFamilyAndChildMessage>(this, async message =>
			{
				// Get Current settings
				var appSettings = GlobalSettings.AppSettings;

                // Verify
                var continueInitializing = await StartViewModel.VerifyFamily(false, appSettings, SourceActionTypeEnum.Unknown);
                // When VerifyFamily reports that initializing should stop, the selected family and
                // child are not checked and no further work is queued.
                if (!continueInitializing)
                    return;

				// Process Sync
				GlobalServices.DispatcherService.BeginInvoke(async () =>
				{
                    // This uses the same settings snapshot taken at the start of the handler, not
                    // a fresh read of GlobalSettings.AppSettings.
                    await StartViewModel.VerifySelectedFamilyAndChild(appSettings).ConfigureAwait(false);
				});
			});

			// Notification Message for Changes to sync
			Messenger.Default.Register<PushNotificationReceivedMessage>(this, async message =>
			{
                // A null dictionary and a dictionary without the type key are handled the same
                // way: the error is tracked and nothing is synced.
                if (message.Messages == null || !message.Messages.ContainsKey(PushNotificationMessageTypeKey))
                {
                    // With no entries, the tracked detail stays empty. With two entries it reads
                    // "Key: a | Value: 1, Key: b | Value: 2".
                    var messages = string.Empty;
                    if (message.Messages != null && message.Messages.Count > 0)
                        messages = string.Join(", ", message.Messages.Select(m => $"Key: {m.Key} | Value: {m.Value}"));
                    GlobalServices.Analytics.TrackError(new KeyNotFoundException("PushNotificationMessageTypeKey missing from PushNotificationReceivedMessage."), "Messages", messages, true);
                    return;
                }
                
                // Matching is exact and case-sensitive. A type value not listed here falls through
                // the switch and nothing happens.
                switch (message.Messages[PushNotificationMessageTypeKey])
                {
                    case "ActivityChanged":
                        // Finished activities are synced first and in-process ones second; each
                        // step waits for the previous one to complete.
                        await SyncActivities(false, false, false).ConfigureAwait(false);
                        await SyncInProcessActivities(false).ConfigureAwait(false);
                        break;
                    case "FamilyInfoChanged":
                        // The stored push channel is reset before the initial sync runs, so that
                        // sync starts without the last registered channel.
                        GlobalSettings.AppSettings.ResetLastRegisteredPushNotificationChannel();
                        await CheckAndPeformInitialSyncingAsync(false, false).ConfigureAwait(false);                        
                        break;
                    case "InProcessActivityChanged":
                        await SyncInProcessActivities(false).ConfigureAwait(false);
                        break;
                    case "EventInfoChanged":
                        await SyncEventInfo(false).ConfigureAwait(false);
                        break;
                    case "FamilySettingsChanged":
                        await CheckAndPeformInitialSyncingAsync(false, false).ConfigureAwait(false);
                        break;
                    case "MilkBankChanged":
                        await CheckAndPeformInitialSyncingAsync(false, false).ConfigureAwait(false);
                        break;
                }
			});

            // Glance Message
            Messenger.Default.Register<DisplayGlanceDetailsMessage>(this, async message =>
            {
                // This is a re-entry guard. A glance message that arrives while another is still
                // loading is dropped, not queued.
                if (_isLoadingGlance == true)
                    return;

                _isLoadingGlance = true;
                try
                {
                    // Any exception is caught below, so the flag is always cleared and later
                    // glance messages are not blocked after a failure.
                    await DisplayGlanceDetails(message);
                }
                catch (Exception ex)
                {
                    // The null-conditional operators keep a null message or a null glance item
                    // from throwing while the error is being reported.
                    GlobalServices.Analytics.TrackError(ex, nameof(DisplayGlanceDetails), $"Action: {message?.Action} | Details: {message?.GlanceItem?.DisplayDetailsMenuItem}", true);
                }
                _isLoadingGlance = false;
            });

            // Event Changed Message
			Messenger.Default.Register<FenraVel.Common.PCL.Common.Messages.EventChangedMessage>(this, async message =>
			{
                // (re)Set the local notifications
                await FenraVel.Common.Services.GlobalServices.ReminderEngine.RefreshReminderNotificationsAsync().ConfigureAwait(false);
                // Reminder notifications are refreshed first, and only then is the event info
                // synced.
                await SyncEventInfo(false).ConfigureAwait(false);
            });

            // Reminder Changed Message
            Messenger.Default.Register<FenraVel.Common.PCL.Common.Messages.ReminderChangedMessage>(this, message =>
            {
                // (re)Set the local notifications
                GlobalServices.ReminderEngine.RefreshReminderNotificationsAsync();
            });

            // New Data Received from Server Message
            Messenger.Default.Register<Messages.NewDataReceivedFromServerMessage>(this, async message =>
            {
                // (re)Set the local notifications
                await FenraVel.Common.Services.GlobalServices.ReminderEngine.RefreshReminderNotificationsAsync().ConfigureAwait(false);
            });

            // Sync Family and Child Message
            Messenger.Default.Register<FenraVel.Common.PCL.Common.Messages.SyncUserFamilyAndChildMessage>(this, async message =>
			{
                // Like the milk bank handler below and the three sync push types above, this runs
                // CheckAndPeformInitialSyncingAsync with both arguments false.
                await CheckAndPeformInitialSyncingAsync(false, false);
            });            

            // Sync Milk Bank Message
            Messenger.Default.Register<FenraVel.Common.PCL.Common.Messages.SyncMilkBankMessage>(this, async message =>
            {
                await CheckAndPeformInitialSyncingAsync(false, false);
            });

            // MilkBank State Changed Message
            Messenger.Default.Register<FenraVel.Common.PCL.Common.Messages.MilkBankStateChangedMessage>(this, async message =>
            {
                // Check if Sent from Milk Bank as No need to refresh yourself
                if (message.WasSentFromSyncMilkBank)
                    return;

                // Force Refresh on all of the milk bank state mangers that is currently initialized
                foreach (var pair in _milkBankStateManagers.Where(i => i.Value != null).ToList())
                {
                    // The ToList snapshot lets the loop await each refresh without enumerating the
                    // dictionary while it might change. Null entries are skipped, and the managers
                    // refresh one at a time in snapshot order.
                    await pair.Value.RefreshStateFromStores().ConfigureAwait(false);
                }
            });

            // Display Message iOS Upgrade on Marketplace Service Message
            Messenger.Default.Register<FenraVel.Common.PCL.ViewModels.Messages.DisplayMessageForiOSUpgradeOfMarketplaceServiceMessage>(this, async message =>
            {
                // The prompt is shown only when the license key is null, empty or whitespace. A
                // user with any license key gets no message at all.
                if (string.IsNullOrWhiteSpace(GlobalSettings.AppSettings?.UserAccount?.LicenseKey))
                {
                    // The prompt is shown two seconds after the message arrives, and it is then
                    // passed to the dispatcher service.
                    await Task.Delay(2000);
                    GlobalServices.DispatcherService.BeginInvoke(async () =>
                    {
                        var option = await GlobalServices.NotificationService.DisplayMessageWithPromptAsync(FenraVel.Resx.Settings.Locale_PurchaseAddOns.iOS_UpgradedAppStoreModule_Caption,
                                                                                                           FenraVel.Resx.Settings.Locale_PurchaseAddOns.iOS_UpgradedAppStoreModule_Message,
                                                                                                           new[] { FenraVel.Resx.Settings.Locale_PurchaseAddOns.iOS_UpgradedAppStoreModule_Cancel_ButtonLabel,
                                                                                                                   FenraVel.Resx.Settings.Locale_PurchaseAddOns.iOS_UpgradedAppStoreModule_Restore_Purchases_ButtonLabel });
                        // Restore runs only when the returned label equals the restore button's
                        // label. Cancel, or any other result, does nothing.
                        if (option == FenraVel.Resx.Settings.Locale_PurchaseAddOns.iOS_UpgradedAppStoreModule_Restore_Purchases_ButtonLabel)
                            await PurchaseAddOnsViewModel.RestorePreviousPurchases();
                    });
                }
            });

            // Display to Migrate (to Family) Unassigned Pumping (that is source of family is "BreastPumping")
            Messenger.Default.Register<FenraVel.Common.PCL.ViewModels.Messages.DisplayMigrateUnassignedPumpingToFamilyMessage>(this, message =>
            {
                // The visibility check, the reset and the migration all run inside the dispatched
                // action, not on the thread that sent the message.
                GlobalServices.DispatcherService.BeginInvoke(async () =>
                {
                    // Check for current view model running
                    if (_migrateUnassignedPumpingToFamilyViewModel != null && _migrateUnassignedPumpingToFamilyViewModel.IsVisible)
                        return;

                    // Clean Slate
                    MigrateUnassignedPumpingToFamilyViewModel = null;

                    // Check for Spoof User
                    var vm = MigrateUnassignedPumpingToFamilyViewModel;
                    // An owner of one family with no shares is migrated at once without a page; every other user type is sent
                    // to the migration page instead.
                    if (vm.UserType == UserTypeEnum.OwnerOfFamilyWithNoShares)
                    {
                        // Migration runs directly with argument false and no page is shown.
                        await vm.PerformMigration(false);
                    }
                    else
                        {
                        // Every other user type, including ones added to the enum later, goes to
                        // the migration page.
                        await _navigationService.NavigateToAsync(FenraVel.Common.Services.GlobalConstants.Pages.Settings.Migration.MigrateUnassignedPumpingToFamilyPage);
                    }
                });
            });

            // Select Family for Family IAP
            Messenger.Default.Register<FenraVel.Common.PCL.Common.Messages.SelectFamilyForFamilyIAPMessage>(this, async message =>
            {
                // Clean Slate
                if (_proFamilyAssignmentViewModel != null && _proFamilyAssignmentViewModel.IsDisplayingPage)
                    return;

                // Following the null-then-read pattern of the setters below, this prepares a fresh
                // view model. The guard above skips the rebuild while its page is showing.
                ProFamilyAssignmentViewModel = null;
                // PrepData finishes before navigation starts, so the page opens on prepared data.
                await ProFamilyAssignmentViewModel.PrepData();
                await _navigationService.NavigateToAsync(FenraVel.Common.Services.GlobalConstants.Pages.ProFamilyAssignmentPage);
            });

            // Milk Bank Deposit from New Pumping Message
            Messenger.Default.Register<FenraVel.Common.PCL.ViewModels.Messages.MilkBankDepositFromNewPumpingMessage>(this, async message =>
            {
                // Clean Slate
                MilkBankDepositViewModel = null;
                // The pumping is handed to the new view model before navigation, so the deposit
                // page opens already bound to it.
                MilkBankDepositViewModel.SetPumpingToDeposit(message.Pumping);

                // Display
                await _navigationService.NavigateToAsync(FenraVel.Common.Services.GlobalConstants.Pages.MilkBank.MilkBankDepositPage);
            });

            // Refresh Add-On Status Message: the level bought, plus a running trial, is put in force.
            // While an upgrade page is up the refresh waits for the page's own message when it closes;
            // the demo keeps the level it set.
            Messenger.Default.Register<RefreshAddOnStatusMessage>(this, async message =>
            {
                // AppSettings and UserAccount are read once here, and the values below all come
                // from this snapshot.
                var appSettings = GlobalSettings.AppSettings;
                var user = appSettings?.UserAccount;
                // Nothing changes in four cases: while the upgrade page is displayed (unless the
                // message asks to ignore that flag), in the demo version, with no user, or when
                // the user id is Guid.Empty.
                if ((GlobalSettings.IsUpgradePageDisplayed && !message.IgnoreIsUpgradePageDisplayedFlag) || GlobalSettings.IsDemoVersion ||
                    user == null || user.UserId == Guid.Empty)
                    return;

                // The second argument is true only with two or more families. A null Families list
                // gives null > 1, which is false. A missing selected family sends Guid.Empty.
                var bought = await GlobalServices.PurchaseLevelManager.GetAppPurchaseLevel(user.UserId, user.Families?.Count > 1,
                                                                                           appSettings.SelectedFamily?.FamilyId ?? Guid.Empty,
                                                                                           appSettings.DeviceInfo.InstanceId);
                // The trial service is resolved from the container each time this message is
                // handled, not cached.
                var trial = await ContainerLocator.Container.Resolve<FenraVel.Common.PCL.Contracts.Services.Marketplace.ITrialService>().GetActiveTrialPurchaseLevel();

                // The features object is the shared instance on GlobalSettings, so both levels are
                // visible to its readers as soon as they are assigned, before
                // PaidStatusChangedMessage is sent.
                var features = GlobalSettings.AddOnFeatures;
                features.ActualPurchaseLevel = bought;
                features.EffectivePurchaseLevel = trial;    // in force: the trial's level along with what was bought
                // The notice is passed to the dispatcher service, so the handler may finish before
                // it is sent.
                GlobalServices.DispatcherService.BeginInvoke(() => Messenger.Default.Send(new Messages.PaidStatusChangedMessage(features)));
            });

            // A purchase the store completed: the level bought is put in force.
            Messenger.Default.Register<PurchaseCompleteMessage>(this, message => Messenger.Default.Send(new RefreshAddOnStatusMessage(false)));
        }

		#endregion
		#region ViewModels

		/// <summary>
		/// Built on first read and cached. The instance receives this locator so it can reach the
		/// other view models.
		/// </summary>
		public MainViewModel Main
		{
			get
			{
				if (_mainViewModel == null)
					_mainViewModel = new MainViewModel(ContainerLocator.Container.Resolve<INavigationService>(), this);

				return _mainViewModel;
			}
			set
			{
				// Assigning the instance already held does nothing. Any other value, including
				// null, tears down the old instance, and a null assignment makes the next read
				// build a new one.
				if (_mainViewModel != value)
				{
					if(_mainViewModel != null)
					{
						// Cleanup runs before Dispose on the outgoing instance.
						_mainViewModel.Cleanup();
						_mainViewModel.Dispose();
					}

					_mainViewModel = value;
				}
			}
		}

        /// <summary>
        /// Cached after first read. There is no setter, so the instance lasts as long as this
        /// locator.
        /// </summary>
        public DailyJournalViewModel DailyJournalViewModel => _dailyJournalViewModel ?? (_dailyJournalViewModel = new Main.DailyJournalViewModel(ContainerLocator.Container.Resolve<INavigationService>(), ContainerLocator, ContainerLocator.Container.Resolve<IAppDependencyHelper>()));

        public GlanceViewModel GlanceViewModel
        {
            // Built once from five container-resolved dependencies and then reused.
            get { return _glanceViewModel ?? (_glanceViewModel = new Main.GlanceViewModel(ContainerLocator.Container.Resolve<INavigationService>(), ContainerLocator, ContainerLocator.Container.Resolve<IApplicationSettingsStore>(), ContainerLocator.Container.Resolve<IAppDependencyHelper>(), ContainerLocator.Container.Resolve<IActivityEventHelperFactory>())); }
            set
            {
                // Whatever is held is disposed before value is stored, with no check that value
                // differs from it. A null assignment makes the next read build a new instance.
                _glanceViewModel?.Dispose();
                _glanceViewModel = value;
            }
        }

        public StatSummaryViewModel StatSummaryViewModel
        {
            // Built with the report data service for ReportData plus the application and family
            // settings stores, then cached.
            get { return _statSummaryViewModel ?? (_statSummaryViewModel = new FenraVel.Common.PCL.ViewModels.Main.StatSummaryViewModel(ContainerLocator.Container.Resolve<INavigationService>(), ContainerLocator.Container.Resolve<IReportDataService<ReportData>>(), ContainerLocator.Container.Resolve<IApplicationSettingsStore>(), ContainerLocator.Container.Resolve<IFamilySettingsStore>())); }
            set
            {
                // As in the GlanceViewModel setter, the held instance is disposed before the new
                // value is stored.
                _statSummaryViewModel?.Dispose();
                _statSummaryViewModel = value;
            }
        }

		/// <summary>
		/// Cached with no setter. RegisterAccountViewModel and several message handlers read it, so
		/// the first of them to run creates it.
		/// </summary>
		public StartViewModel StartViewModel => _startViewModel ?? (_startViewModel = new Settings.StartUp.StartViewModel(ContainerLocator.Container.Resolve<INavigationService>(), ContainerLocator, this));

		/// <summary>
		/// Cached with no setter. The same instance is passed into every RegisterAccountViewModel
		/// built below.
		/// </summary>
		public PrivacyAndTOSViewModel PrivacyAndTOSViewModel => _privacyAndTOSViewModel ?? (_privacyAndTOSViewModel = new PrivacyAndTOSViewModel(ContainerLocator.Container.Resolve<INavigationService>(), ContainerLocator.Container.Resolve<FenraVel.Common.PCL.Contracts.Services.Stores.IEntityStore<FenraVel.Models.Setting.PolicyAcceptance>>()));

		public SelectSignInMethodViewModel SelectSignInMethodViewModel
		{
			get { return _selectSignInMethodViewModel ?? (_selectSignInMethodViewModel = new SelectSignInMethodViewModel(ContainerLocator.Container.Resolve<INavigationService>(), ContainerLocator.Container.Resolve<FenraVel.Contracts.Services.Email.ICommunicationService>())); }
            set 
            { 
                // This disposes the previous instance before replacing it. Assigning null makes
                // the next read build a new one.
                if ( _selectSignInMethodViewModel != null)
                    _selectSignInMethodViewModel.Dispose();
                
                _selectSignInMethodViewModel = value; 
            }
		}

		public RegisterAccountViewModel RegisterAccountViewModel
		{
			// The built view model is never stored in the field, so each read gives a new instance
			// unless one was assigned. The flow mode is read through the StartViewModel property,
			// which builds it when needed.
			get { return _registerAccountViewModel ?? new RegisterAccountViewModel(ContainerLocator.Container.Resolve<INavigationService>(), StartViewModel.StartUpFlowMode == StartUpFlowMode.CreateFamily, PrivacyAndTOSViewModel); }
            // Only an assigned instance is ever held here and disposed when it is replaced.
            // Instances built by the getter are not tracked.
            set
            {
                if (_registerAccountViewModel != null)
                    _registerAccountViewModel.Dispose();

                _registerAccountViewModel = value;
            }
		}

		public CreateFamilyViewModel CreateFamilyViewModel
		{
			// Cached after first read, with only the navigation service as a dependency.
			get { return _createFamilyViewModel ?? (_createFamilyViewModel = new CreateFamilyViewModel(ContainerLocator.Container.Resolve<INavigationService>())); }
            set
            {
                if (_createFamilyViewModel != null)
                    _createFamilyViewModel.Dispose();

                _createFamilyViewModel = value;
            }
		}

        /// <summary>
        /// This is not cached: each read builds a new instance that receives this locator.
        /// </summary>
        public CreateOrJoinFamilyViewModel CreateOrJoinFamilyViewModel => new CreateOrJoinFamilyViewModel(ContainerLocator.Container.Resolve<INavigationService>(), this);

		/// <summary>
		/// A new instance on every read. ConfigureBackgroundSettingsViewModel is read on each
		/// construction.
		/// </summary>
		public CreateChildViewModel CreateChildViewModel => new CreateChildViewModel(ContainerLocator.Container.Resolve<INavigationService>(), ConfigureBackgroundSettingsViewModel);

		/// <summary>
		/// Cached with no setter, so the demo configuration instance lasts as long as this locator.
		/// </summary>
		public ConfigureDemoViewModel ConfigureDemoViewModel => _configureDemoViewModel ?? (_configureDemoViewModel = new ConfigureDemoViewModel(ContainerLocator.Container.Resolve<INavigationService>(), ContainerLocator, this));

        public HealthMainViewModel HealthMainViewModel
        {
            get
            {
                // The menu list and lock status are computed only when the view model is built.
                // Later reads return the cached instance with the lock status it was built with.
                if (_healthMainViewModel == null)
                {
                    // Setup Health Menu List
                    var healthMenuItems = Main.AllMenuItems.Where(i => i.MenuItemType == MenuItemTypes.Health && i.MenuItemId != ValidMenuItems.AllHealth)
                                                           .ToList();     // Exclude the "Add More +" as it's dealt with differently

                    // Update the Lock Status
                    Main.UpdateMenuItemLockStatus(healthMenuItems);

                    // Set View Model
                    _healthMainViewModel = new HealthMainViewModel(ContainerLocator.Container.Resolve<INavigationService>(), healthMenuItems);
                }

                // Reading Main above can itself build MainViewModel on the first call.
                return _healthMainViewModel;
            }
            set
            {
                // Disposing and clearing the field is the way to make the next read rebuild the
                // menu with current lock status.
                _healthMainViewModel?.Dispose();
                _healthMainViewModel = value;
            }
        }

        public DoctorVisitViewModel DoctorVisitViewModel
        {
            // The store settings come from GetCurrentChildActivityStoreSettings when the view
            // model is built, and the cached instance keeps that store until it is replaced
            // through the setter.
            get { return _doctorVisitViewModel ?? (_doctorVisitViewModel = new DoctorVisitViewModel(ContainerLocator.Container.Resolve<INavigationService>(),
                                                                                                    ContainerLocator.Container.Resolve<FenraVel.Contracts.Services.Stores.Activity.IChildActivityStore<DoctorVisit>, ChildActivityStoreSettings>(GetCurrentChildActivityStoreSettings()),
                                                                                                    ReferenceDataViewModels.Vaccines,
                                                                                                    ReferenceDataViewModels.Medications)); }
            set
            {
                if (_doctorVisitViewModel != null)
                    _doctorVisitViewModel.Dispose();

                _doctorVisitViewModel = value;
            }
        }
        
        public IllnessViewModel IllnessViewModel
        {
            // As with DoctorVisitViewModel, the child store is bound when the view model is built
            // and the instance is cached with it.
            get { return _illnessViewModel ?? (_illnessViewModel = new IllnessViewModel(ContainerLocator.Container.Resolve<INavigationService>(),
                                                                                        ContainerLocator.Container.Resolve<FenraVel.Contracts.Services.Stores.Activity.IChildActivityStore<Illness>, ChildActivityStoreSettings>(GetCurrentChildActivityStoreSettings()),
                                                                                        ReferenceDataViewModels.IllnessConditions,
                                                                                        ReferenceDataViewModels.Medications,
                                                                                        ReferenceDataViewModels.DosageTypeViewModel)); }
            set
            {
                if (_illnessViewModel != null)
                    _illnessViewModel.Dispose();

                _illnessViewModel = value;
            }
        }

		public AllergyViewModel AllergyViewModel
		{
            // This takes only the navigation service and a child store bound to the current child
            // store settings at build time.
            get { return _allergyViewModel ?? (_allergyViewModel = new AllergyViewModel(ContainerLocator.Container.Resolve<INavigationService>(), 
                                                                                        ContainerLocator.Container.Resolve<FenraVel.Contracts.Services.Stores.Activity.IChildActivityStore<Allergy>, ChildActivityStoreSettings>(GetCurrentChildActivityStoreSettings()))); }
            set
            {
                if (_allergyViewModel != null)
                    _allergyViewModel.Dispose();

                _allergyViewModel = value;
            }
		}

		public MedicineCabinetViewModel MedicineCabinetViewModel
		{
            // This resolves a family-level store without settings, so the cached instance does not
            // depend on the current child settings.
            get { return _medicineCabinetViewModel ?? (_medicineCabinetViewModel = new MedicineCabinetViewModel(ContainerLocator.Container.Resolve<INavigationService>(),
                                                                                                                ContainerLocator.Container.Resolve<FenraVel.Contracts.Services.Stores.Activity.IFamilyActivityStore<MedicineCabinet>>(),
                                                                                                                ReferenceDataViewModels.Medications)); }
            set
            {
                if (_medicineCabinetViewModel != null)
                    _medicineCabinetViewModel.Dispose();

                _medicineCabinetViewModel = value;
            }
		}

		public ManualVaccineViewModel ManualVaccineViewModel
		{
			// Unlike most child-store properties here, this resolves the store without passing
			// GetCurrentChildActivityStoreSettings.
			get { return _manualVaccineViewModel ?? (_manualVaccineViewModel = new ManualVaccineViewModel(ContainerLocator.Container.Resolve<INavigationService>(),
                                                                                                          ContainerLocator.Container.Resolve<FenraVel.Contracts.Services.Stores.Activity.IChildActivityStore<ManualVaccine>>(),
                                                                                                          ReferenceDataViewModels.Vaccines)); }
            set
            {
                if (_manualVaccineViewModel != null)
                    _manualVaccineViewModel.Dispose();

                _manualVaccineViewModel = value;
            }
		}

        public ManualVitalStatViewModel ManualVitalStatViewModel
        {
            // This also resolves its child store without store settings, and only the navigation
            // service and that store are passed in.
            get { return _manualVitalStatViewModel ?? (_manualVitalStatViewModel = new ManualVitalStatViewModel(ContainerLocator.Container.Resolve<INavigationService>(),
                                                                                                                ContainerLocator.Container.Resolve<FenraVel.Contracts.Services.Stores.Activity.IChildActivityStore<ManualVitalStat>>())); }
            set
            {
                if (_manualVitalStatViewModel != null)
                    _manualVitalStatViewModel.Dispose();

                _manualVitalStatViewModel = value;
            }
        }
        
        public MilestoneViewModel MilestoneViewModel
        {
            // The store is bound to the child store settings current at build time. Milestone
            // descriptions come from ReferenceDataViewModels.
            get { return _milestoneViewModel ?? (_milestoneViewModel = new MilestoneViewModel(ContainerLocator.Container.Resolve<INavigationService>(),
                                                                                             ContainerLocator.Container.Resolve<FenraVel.Contracts.Services.Stores.Activity.IChildActivityStore<Milestone>, ChildActivityStoreSettings>(GetCurrentChildActivityStoreSettings()),
                                                                                             ReferenceDataViewModels.MilestoneDescriptions)); }
            set
            {
                _milestoneViewModel?.Dispose();
                _milestoneViewModel = value;
            }
        }        

		public SupplementViewModel SupplementViewModel
		{
			// This combines a settings-bound child store with three reference data view models.
			get { return _supplementViewModel ?? (_supplementViewModel = new SupplementViewModel(ContainerLocator.Container.Resolve<INavigationService>(),
                                                                                                ContainerLocator.Container.Resolve<FenraVel.Contracts.Services.Stores.Activity.IChildActivityStore<Supplement>, ChildActivityStoreSettings>(GetCurrentChildActivityStoreSettings()),
                                                                                                ReferenceDataViewModels.SupplementDescriptionViewModel,
                                                                                                ReferenceDataViewModels.DosageTypeViewModel, 
                                                                                                ReferenceDataViewModels.SupplementReactionViewModel)); }
            set
            {
                _supplementViewModel?.Dispose();
                _supplementViewModel = value;
            }
		}

		/// <summary>
		/// A new instance on every read, with no setter. Unlike HealthMainViewModel, no item is
		/// excluded and lock status is not updated here.
		/// </summary>
		public DailyActivityMainViewModel DailyActivityMainViewModel
		{
			get
			{
				// Setup Daily Activity Menu List
				var dailyActivityMenuItems = Main.AllMenuItems.Where(i => i.MenuItemType == MenuItemTypes.DailyActivity);

				// The filtered items are passed as a deferred query, so they are evaluated against
				// Main.AllMenuItems whenever they are enumerated, not here.
				return new DailyActivityMainViewModel(ContainerLocator.Container.Resolve<INavigationService>(), dailyActivityMenuItems);
			}
		}

		public BottleFeedingViewModel BottleFeedingViewModel
		{
			// The child store is bound at build time, and the instance is cached with Reactions
			// and BottleContents.
			get { return _bottleFeedingViewModel ?? (_bottleFeedingViewModel = new BottleFeedingViewModel(ContainerLocator.Container.Resolve<INavigationService>(),
                                                                                                          ContainerLocator.Container.Resolve<FenraVel.Contracts.Services.Stores.Activity.IChildActivityStore<BottleFeeding>, ChildActivityStoreSettings>(GetCurrentChildActivityStoreSettings()),
                                                                                                          ReferenceDataViewModels.Reactions,
                                                                                                          ReferenceDataViewModels.BottleContents)); }
            set
            {
                // The previous instance is disposed before the new value is stored. A null
                // assignment makes the next read rebuild with the current child store settings.
                if (_bottleFeedingViewModel != null)
                    _bottleFeedingViewModel.Dispose();

                _bottleFeedingViewModel = value;
            }
		}

		#endregion
    }
}
