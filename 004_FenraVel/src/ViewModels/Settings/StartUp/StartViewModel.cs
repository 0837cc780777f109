/*
 * Drives the app's start-up and onboarding: commands send the user to welcome, sign-in, demo or
 * join-family pages, and InitializeSystem decides whether a saved account can go straight to the
 * main page. InitializeSystem runs VerifyFamily and then VerifySelectedFamilyAndChild, and stops
 * with false as soon as either one has shown a prompt or moved to another page. The
 * StartUpFlowMode property is set by the commands and later read by the verification steps to pick
 * the prompt or page to show. Once both checks pass, data services are set up on a background
 * task, the main view model is built, add-on status is refreshed, and the main page opens.
 */
#region

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using FenraVel.Common.PCL.ViewModels;
using FenraVel.Common.PCL.ViewModels.Messages;
using FenraVel.Common.Services;
using FenraVel.Contracts.Services;
using FenraVel.Contracts.Services.Navigation;
using FenraVel.Models.Setting;
using FenraVel.Resx.Settings.StartUp;
using FenraVel.ViewModels.Base;
using Child = FenraVel.Models.Setting.Child;

#endregion

namespace FenraVel.ViewModels.Settings.StartUp
{
    /// <summary>
    /// Which onboarding path the user picked. Unknown is the zero value, so a new StartViewModel
    /// starts in Unknown until a command or method sets the mode.
    /// </summary>
    public enum StartUpFlowMode
    {
        Unknown,
        CreateFamily,
        JoinFamily = 3
    }

    public class StartViewModel : BrimebexViewModelBase
    {
        /// <summary>
        /// Used to resolve the update manager and notification services from the container, and to
        /// register the data stores once initialization passes.
        /// </summary>
        private readonly IContainerLocator _containerLocator;
        /// <summary>
        /// Holds the shared view-model instances that this class clears, reads or initializes
        /// during start-up.
        /// </summary>
        private readonly ViewModelLocator _locator;

        public StartViewModel(INavigationService navigationService, IContainerLocator containerLocator, ViewModelLocator locator)
            : base(navigationService)
        {
            _containerLocator = containerLocator;
            _locator = locator;
        }

        /// <summary>
        /// Written by the sign-in and join commands and reset to Unknown at the end of a successful
        /// InitializeSystem. VerifyFamily and NavigateToCreateOrJoinFamilyPage read it to choose
        /// their prompt or target page.
        /// </summary>
        public StartUpFlowMode StartUpFlowMode { get; set; }

        #region Navigation Commands

        /// <summary>
        /// Built on first access and cached in _goToWelcome, so every binding gets the same command
        /// instance. The command starts GoToWelcome without waiting for it to finish.
        /// </summary>
        public RelayCommand GoToWelcomeCommand
        {
            get
            {
                return _goToWelcome ?? (_goToWelcome = new RelayCommand(() =>
                {
                    GoToWelcome();
                }));
            }
        }

        /// <summary>
        /// IsBusy stays true for the whole page navigation and is cleared once NavigateToAsync
        /// completes.
        /// </summary>
        public async Task GoToWelcome()
        {
            IsBusy = true;
            await _navigationService.NavigateToAsync(Common.Services.GlobalConstants.Pages.Settings.StartUp.WelcomePage).ConfigureAwait(false);
            IsBusy = false;
        }


        /// <summary>
        /// Records the analytics event first, then starts the new-user sign-in flow as a normal
        /// (non-root) page navigation.
        /// </summary>
        public RelayCommand SelectSignInMethodCommand
        {
            get
            {
                return _selectSignInMethodCommand ?? (_selectSignInMethodCommand = new RelayCommand(
                                                                                        () =>
                                                                                        {
                                                                                            GlobalServices.Analytics.TrackEvent("Onboarding", "Sign In - Welcome");
                                                                                            SelectSignInMethod(false);
                                                                                        }));
            }
        }

        /// <summary>
        /// Same as SelectSignInMethodCommand, but passes existingUser = true, so the flow mode
        /// becomes JoinFamily and the sign-in view model is flagged for an existing user.
        /// </summary>
        public RelayCommand ExistingUserSelectSignInMethodCommand
        {
            get
            {
                return _existingUserSelectSignInMethodCommand ?? (_existingUserSelectSignInMethodCommand = new RelayCommand(
                                                                                                                            () =>
                                                                                                                            {
                                                                                                                                GlobalServices.Analytics.TrackEvent("Onboarding", "Sign In - Welcome - Existing User");
                                                                                                                                SelectSignInMethod(false, true);
                                                                                                                            }));
            }
        }

        /// <summary>
        /// Called by the two commands with navigateToPageAsRoot false, and by InitializeSystem with
        /// true when an auth session exists but no account is saved.
        /// </summary>
        public async Task SelectSignInMethod(bool navigateToPageAsRoot, bool existingUser = false)
        {
            IsBusy = true;
            // VerifyFamily reads this mode later in the same sign-in, so it has to be set before
            // the user reaches the sign-in page.
            StartUpFlowMode = existingUser ? StartUpFlowMode.JoinFamily : StartUpFlowMode.CreateFamily;
            // Both locator entries are cleared before the existing-user flag is written, so the
            // flag is written through the locator's SelectSignInMethodViewModel getter after that
            // reset.
            _locator.RegisterAccountViewModel = null;
            _locator.SelectSignInMethodViewModel = null;

            if (existingUser)
            {
                _locator.SelectSignInMethodViewModel.ExistingUserSignInFlow = true;
            }

            // true picks the page variant opened as the navigation root. false opens the normal
            // sign-in page.
            string navigationView = navigateToPageAsRoot
                                        ? Common.Services.GlobalConstants.Pages.Settings.StartUp.SelectSignInMethodPageAsRoot
                                        : Common.Services.GlobalConstants.Pages.Settings.StartUp.SelectSignInMethodPage;

            await _navigationService.NavigateToAsync(navigationView);
            IsBusy = false;
        }

        /// <summary>
        /// Cached like the other commands. The analytics event is logged before ConfigureDemo
        /// starts, and the command does not wait for the demo setup to finish.
        /// </summary>
        public RelayCommand ConfigureDemoCommand
        {
            get
            {
                return _configureDemoCommand ?? (_configureDemoCommand = new RelayCommand(() =>
                {
                    GlobalServices.Analytics.TrackEvent("Onboarding", "Starting Demo");
                    ConfigureDemo();
                }));
            }
        }

        /// <summary>
        /// Gives the demo child the localized default name and then runs the demo view model's own
        /// setup.
        /// </summary>
        public async Task ConfigureDemo()
        {
            IsBusy = true;
            var demoConfig = _locator.ConfigureDemoViewModel;
            demoConfig.Child.Name = Locale_ConfigureDemo.DefaultBabyName;
            await demoConfig.ConfigureDemo();
            // This task is not awaited. It clears IsBusy about one second after the demo setup
            // returns, and it does so through the dispatcher because the delay continues on a
            // background thread.
            Task.Run(async () =>
                     {
                         await Task.Delay(1000);
                         GlobalServices.DispatcherService.BeginInvoke(() => { IsBusy = false; });
                     });
        }

        public RelayCommand JoinExistingFamilyCommand
        {
            get { return _joinExistingFamilyCommand ?? (_joinExistingFamilyCommand = new RelayCommand(JoinExistingFamily)); }
        }

        /// <summary>
        /// Switches to the join-family path and clears the locator's sign-in view model, so the
        /// sign-in page gets whatever instance the locator gives out next.
        /// </summary>
        public void JoinExistingFamily()
        {
            StartUpFlowMode = StartUpFlowMode.JoinFamily;
            _locator.SelectSignInMethodViewModel = null;
            _navigationService.NavigateToAsync(Common.Services.GlobalConstants.Pages.Settings.StartUp.SelectSignInMethodPage);
        }

        #endregion

        #region Private Variables

        private RelayCommand _goToWelcome;
        private RelayCommand _selectSignInMethodCommand;
        private RelayCommand _existingUserSelectSignInMethodCommand;
        private RelayCommand _configureDemoCommand;
        private RelayCommand _joinExistingFamilyCommand;

        #endregion

        /// <summary>
        /// Returns true after navigating to the main page or to the sign-in page. Returns false
        /// when no account and no auth session exist, or when a verification step has already shown
        /// a prompt or moved to another page. Once GlobalSettings.IsInitialized is set, any later
        /// call just navigates to the main page.
        /// </summary>
        public async Task<bool> InitializeSystem(bool appIsLaunchingForFirstTime, SourceActionTypeEnum sourceAction = SourceActionTypeEnum.Unknown)
        {
            if (GlobalSettings.IsInitialized)
            {
                await _navigationService.NavigateToAsync(Common.Services.GlobalConstants.Pages.MainPage);
                return true;
            }

            ApplicationSettings appSettings = GlobalSettings.AppSettings;
            // Only applies on the first launch when the saved account is the demo account (its
            // UserId equals DemoVersionGuid). Clearing the account sends execution into the
            // no-account branch below.
            if (appIsLaunchingForFirstTime && appSettings.UserAccount.UserId == ConfigureDemoViewModel.DemoVersionGuid)
            {
                // ignore the saved demo user data on first launch
                appSettings.UserAccount = null;
                if (appSettings.SelectedFamily != null)
                {
                    appSettings.SelectedFamily = null;
                }
                if (appSettings.SelectedChild != null)
                {
                    appSettings.SelectedChild = null;
                }
            }

            // A null account or an empty UserId both count as signed out.
            if (appSettings.UserAccount == null || appSettings.UserAccount.UserId == Guid.Empty)
            {
                // load the latest version so that the app will automatically apply all the new DB changes when user signs in
                var updateMngr = _containerLocator.Container.Resolve<Common.PCL.Contracts.Services.UpdateManager.IUpdateManager>();
                appSettings.DBVersion = updateMngr.CurrentVersion;

                // if there is an active session, then `Register with an Existing Account`
                if (!string.IsNullOrWhiteSpace(GlobalSettings.AuthSessionId))
                {
                    // Opens the sign-in page as the root, with the flow mode set to CreateFamily.
                    await SelectSignInMethod(true);
                    return true;
                }
                return false;
            }

            // VerifyFamily asks the registration service for the user's families, so the saved
            // session id has to be passed to that service first.
            GlobalServices.RegistrationService.UserSessionId = appSettings.UserAccount.SessionId;

            if (!await VerifyFamily(appIsLaunchingForFirstTime, appSettings, sourceAction))
            {
                return false;
            }

            if (!await VerifySelectedFamilyAndChild(appSettings))
            {
                return false;
            }

            // Set before the background setup runs. Any InitializeSystem call from here on takes
            // the early path to the main page.
            GlobalSettings.IsInitialized = true;

            // This outer task is awaited, so data stores, locator data objects, the device
            // instance id and the database update are all ready before the main view model is
            // created.
            await Task.Run(async () =>
                           {
                               // Registering the stores comes before InitDataRelatedObjects, and
                               // both come before UpdateDB.
                               _containerLocator.RegisterDataStores();
                               _locator.InitDataRelatedObjects();

                               // Ensure that the device instanceId has been created
                               if (string.IsNullOrWhiteSpace(appSettings.DeviceInfo.InstanceId))
                               {
                                   appSettings.DeviceInfo.InstanceId = Guid.NewGuid().ToString();
                               }

                               // Under test runs, the database update and all the cache refresh,
                               // sync and notification work are skipped.
                               if (!TestBootStrapper.IsRunningTest)
                               {
                                   var updateMngr = _containerLocator.Container.Resolve<Common.PCL.Contracts.Services.UpdateManager.IUpdateManager>();
                                   await updateMngr.UpdateDB().ConfigureAwait(false);
                                   

                                   // Refresh these caches after loaded the app
                                   Task.Run(async () =>
                                            {
                                                // Steps run one after another. If any step throws,
                                                // the remaining steps are skipped, and the error is
                                                // only tracked in analytics.
                                                try
                                                {
                                                    await Task.Delay(1800).ConfigureAwait(false); // show the welcome-page for a couple secs
                                                    await GlobalServices.ReminderEngine.RefreshReminderNotificationsAsync().ConfigureAwait(false);
                                                    await GlobalServices.InProcessIndicatorService.RefreshIndicators().ConfigureAwait(false);
                                                    await ViewModelLocator.CheckAndPeformInitialSyncingAsync().ConfigureAwait(false);

                                                    // Register the Notification Services
                                                    if (await _containerLocator.Container.Resolve<Common.PCL.Contracts.Services.Notification.IDevicePermissionService>()
                                                                               .IsBackgroundNotificationsEnabled()
                                                                               .ConfigureAwait(false))
                                                    {
                                                        _containerLocator.Container.Resolve<Common.PCL.Contracts.Services.Notification.IPushNotificationRegistrationService>()
                                                                         .RegisterPushNotificationServices();
                                                    }

                                                    // Check if animations is disabled
                                                    var deviceInfoService = GlobalServices.DeviceInfoService;
                                                    // Only logs an analytics event with battery status,
                                                    // power source and remaining charge. It does not
                                                    // change how the app behaves.
                                                    if (!deviceInfoService.IsAnimationEnabled())
                                                    {
                                                        GlobalServices.Analytics.TrackEvent("Temp",
                                                                                            "AnimationsDisabled",
                                                                                            new Dictionary<string, string>
                                                                                            {
                                                                                                {
                                                                                                    "BatteryStatus", deviceInfoService
                                                                                                        .GetBatteryStatus()
                                                                                                        .ToString()
                                                                                                },
                                                                                                {
                                                                                                    "PowerSource", deviceInfoService
                                                                                                        .GetPowerSource()
                                                                                                        .ToString()
                                                                                                },
                                                                                                {
                                                                                                    "RemainingChartPercent",
                                                                                                    deviceInfoService.GetRemainingChargePercent().ToString()
                                                                                                }
                                                                                            });
                                                    }
                                                }
                                                catch (Exception ex)
                                                {
                                                    GlobalServices.Analytics?.TrackError(ex, "StartVM.InitializeSystem", "SyncingBackgroundTask");

                                                    // Safely ignore this exception
                                                }
                                            });
                               }
                           }).ConfigureAwait(false);

            // Reads the locator's Main property on a thread-pool thread and waits for it, so the
            // main view model exists before the add-on status message is sent.
            await Task.Run(() => _locator.Main);

            // The main view model listens now: the level bought and any running trial are put in force.
            Messenger.Default.Send(new RefreshAddOnStatusMessage());

            await _navigationService.NavigateToAsync(Common.Services.GlobalConstants.Pages.MainPage);

            // Resetting the mode makes later family checks behave as if no onboarding path was
            // chosen. For example, NavigateToCreateOrJoinFamilyPage would then open the
            // create-or-join page.
            StartUpFlowMode = StartUpFlowMode.Unknown;
            return true;
        }

        /// <summary>
        /// Does nothing and returns true when the cached account already has at least one family.
        /// Otherwise it fetches the families from the server. In every branch where it shows a
        /// prompt or navigates, it returns false, and the prompt callback continues the start-up.
        /// </summary>
        public async Task<bool> VerifyFamily(
            bool appIsLaunchingForFirstTime,
            ApplicationSettings appSettings,
            SourceActionTypeEnum sourceAction = SourceActionTypeEnum.Unknown)
        {
            if (appSettings.UserAccount.Families == null || !appSettings.UserAccount.Families.Any())
            {
                ObservableCollection<Family> joinedFamilies;
                try
                {
                    // Any exception here is shown to the user, including its message, and then
                    // false is returned, so InitializeSystem stops without navigating.
                    joinedFamilies = await GlobalServices.RegistrationService.GetFamiliesFromCurrentUser(appSettings.UserAccount.UserId);
                }
                catch (Exception ex)
                {
                    GlobalServices.NotificationService.DisplayMessage(
                                                                      Locale_Start.Notify_UnableToVerifyExistingFamily + Environment.NewLine +
                                                                      Resx.Shared.Locale_Shared.Notification_Error_Reason + ex.Message,
                                                                      Locale_Start.Notify_UnableToVerifyExistingFamilyCaption);
                    return false;
                }

                // A null result and an empty result are handled the same way: no family was found,
                // so the user is sent to the page that matches the current flow mode.
                if (joinedFamilies == null || joinedFamilies.Count <= 0)
                {
                    NavigateToCreateOrJoinFamilyPage();
                    return false;
                }

                // save the user's families
                var tempUser = appSettings.UserAccount;
                tempUser.Families = joinedFamilies;
                appSettings.UserAccount = tempUser;

                // all good, the user is temporarily part of families - no need to further verify until the 
                // user has opted to join another family
                if (sourceAction == SourceActionTypeEnum.SuccessfullyJoinedFamily)
                {
                    return true;
                }

                // In join mode, the user already belongs to a family. They choose between joining
                // another one and continuing with the existing account.
                if (StartUpFlowMode == StartUpFlowMode.JoinFamily)
                {
                    // The message ends with the family names, one per line. With families A and B,
                    // it reads the join-another text, a newline, then A, a newline, then B.
                    GlobalServices.NotificationService.DisplayMessageWithPrompt(
                                                                                Locale_SelectSignInMethod.Prompt_AccountExists_JoinAnother_Caption,
                                                                                Locale_SelectSignInMethod.Prompt_AccountExists_JoinAnother_Message +
                                                                                Environment.NewLine + string.Join(Environment.NewLine,
                                                                                                                  joinedFamilies.Select(f => f.Name)),
                                                                                new[]
                                                                                {
                                                                                    Locale_SelectSignInMethod.Prompt_AccountExists_JoinAnother_ButtonLabel,
                                                                                    Locale_SelectSignInMethod.Prompt_AccountExists_Continue_buttonLabel
                                                                                },
                                                                                response =>
                                                                                {
                                                                                    // Every button press refreshes the add-on status
                                                                                    // before the chosen path runs.
                                                                                    Messenger.Default.Send(new RefreshAddOnStatusMessage());
                                                                                    if (response == Locale_SelectSignInMethod.Prompt_AccountExists_JoinAnother_ButtonLabel)
                                                                                    {
                                                                                        // navigate to the joining family page
                                                                                        _navigationService.NavigateToAsync(
                                                                                                                           Common.Services.GlobalConstants.Pages.Settings.Sharing.JoinExistingFamilyPage);

                                                                                        return;
                                                                                    }

                                                                                    // Continue Sign-In
                                                                                    InitializeSystem(appIsLaunchingForFirstTime);
                                                                                });
                }
                else
                {
                    // In create or unknown mode, the user is told an account already exists. After
                    // OK, start-up resumes with the account's existing families.
                    GlobalServices.NotificationService.DisplayMessageWithPrompt(
                                                                                Locale_SelectSignInMethod.Notify_AccountAlreadyExistsCaption,
                                                                                Locale_SelectSignInMethod.Notify_AccountAlreadyExists,
                                                                                new[]
                                                                                {
                                                                                    Resx.Shared.Locale_Shared.OkButtonLabel
                                                                                },
                                                                                async response =>
                                                                                {
                                                                                    Messenger.Default.Send(new RefreshAddOnStatusMessage());
                                                                                    await InitializeSystem(appIsLaunchingForFirstTime);
                                                                                });
                }
                // Returns false because start-up continues in the prompt's callback, not in the
                // current InitializeSystem call.
                return false;
            }

            return true;
        }

        /// <summary>
        /// Makes sure the saved settings point to a family with at least one active child, and then
        /// to a selected child. Returns false after navigating to the child-creation page or the
        /// create-or-join page.
        /// </summary>
        public async Task<bool> VerifySelectedFamilyAndChild(ApplicationSettings appSettings)
        {
            // Reads SelectedFamily on a thread-pool thread. A family is picked here only when none
            // is selected yet.
            if (await Task.Run(() => appSettings.SelectedFamily) == null)
            {
                // The user's own family is preferred when it has an active (not inactive) child.
                // Otherwise the first member family with an active child is used, and the
                // selection stays null if no such family exists.
                if (appSettings.OwnerOfFamily?.Children != null && appSettings
                                                                       .OwnerOfFamily
                                                                       .Children
                                                                       .Where(c => c != null)
                                                                       .Any(c => !c.IsInactive))
                {
                    appSettings.SelectedFamily = appSettings.OwnerOfFamily;
                }
                else if (appSettings.MemberOfFamilies != null)
                {
                    appSettings.SelectedFamily = appSettings.MemberOfFamilies
                                                            .FirstOrDefault(f => f.Children != null && f.Children.Any(c => c != null && !c.IsInactive));
                }
            }

            Family selectedFamily = appSettings.SelectedFamily;
            // Null entries are ignored. A family with an empty child list, or with only null
            // entries, also counts as having no active child, because All returns true on an empty
            // sequence.
            if (selectedFamily == null || selectedFamily.Children == null ||
                selectedFamily.Children.Where(c => c != null).All(c => c.IsInactive))
            {
                // An owner with no active child is sent to create one, and their own family is
                // selected first so the new child goes into it.
                if (appSettings.OwnerOfFamily != null)
                {
                    appSettings.SelectedFamily = appSettings.OwnerOfFamily; // default to user's created family
                    await _navigationService.NavigateToAsync(Common.Services.GlobalConstants.Pages.Settings.StartUp.CreateChildPage).ConfigureAwait(false);
                }
                else
                {
                    // the user is a member of a family - therefore, having no children is an invalid state - the App doesn't allow tracking a member's child
                    // so drop back to the create-or-join page - treat as a state of not being signed in - regardless of what the backend returns as the session Id token
                    await _navigationService.NavigateToAsync(Common.Services.GlobalConstants.Pages.Settings.StartUp.CreateOrJoinFamilyPage).ConfigureAwait(false);
                }
                return false;
            }

            // A child that is already selected is kept as it is. Otherwise the first non-null
            // active child of the selected family is picked. The earlier check guarantees that
            // such a child exists.
            if (await Task.Run(() => appSettings.SelectedChild) == null)
            {
                appSettings.SelectedChild = selectedFamily.Children.FirstOrDefault(c => c != null && !c.IsInactive);

                // notify the ui that we have a family with a child and that it needs to build the main-menu-header related views
                Messenger.Default.Send(new FamilyChildChangedMessage());
            }
            return true;
        }

        /// <summary>
        /// Chooses the page from StartUpFlowMode: CreateFamily opens the create-family page,
        /// JoinFamily opens the join-existing-family page, and Unknown opens the page that offers
        /// both. The navigation is started but not awaited.
        /// </summary>
        private void NavigateToCreateOrJoinFamilyPage()
        {
            string viewToNavigateTo;
            switch (StartUpFlowMode)
            {
                case StartUpFlowMode.CreateFamily:
                    viewToNavigateTo = Common.Services.GlobalConstants.Pages.Settings.StartUp.CreateFamilyPage;
                    break;
                case StartUpFlowMode.JoinFamily:
                    viewToNavigateTo = Common.Services.GlobalConstants.Pages.Settings.Sharing.JoinExistingFamilyPage;
                    break;
                default:
                    viewToNavigateTo = Common.Services.GlobalConstants.Pages.Settings.StartUp.CreateOrJoinFamilyPage;
                    break;
            }
            _navigationService.NavigateToAsync(viewToNavigateTo);
        }
    }
}
