/*
 * Backs a settings screen. It binds measurement-scale and main-tab choices to the global
 * application settings. It edits working copies of a child, the user or the family and copies them
 * back into the global settings on save, and it activates and inactivates children. It also runs
 * profile deletion and opens a support email. Each edit runs in order: a Select or Copy method
 * fills the working copy, a save or cancel closes the window by sending an MvvmLight string
 * message, and a Completed method clears the copy. Saves of children, user and family store the
 * user account and start a sync with error display turned off.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using FenraVel.Common.PCL.Models.Enums.Setting;
using FenraVel.Common.PCL.ViewModels.Settings.Main;
using FenraVel.Common.Services;
using FenraVel.Contracts.Services.Navigation;
using FenraVel.Contracts.Services.Notification;
using FenraVel.DataServiceClient;
using FenraVel.Models.Base;
using FenraVel.Models.Enums.Setting;
using FenraVel.Models.Setting;
using FenraVel.Resx.Settings.Main;
using FenraVel.Resx.Settings.StartUp;
using FenraVel.Resx.Shared;
using FenraVel.ViewModels.Base;
using FenraVel.ViewModels.Settings.StartUp;
using DalbeTro.XDataService;

namespace FenraVel.ViewModels.Settings.Main
{
    /// <summary>
    /// The child, activation, user/family and deletion sections each keep their own selection or
    /// copy fields. They meet only in the global application settings and the navigation service
    /// passed to the base class.
    /// </summary>
    public class MainSettingsViewModel : BrimebexViewModelBase
    {
        /// <summary>
        /// Fixed two-item list in English-then-Metric order for a picker. The selection itself is
        /// not kept here but is derived from the account's UseMetric flag.
        /// </summary>
        public List<MeasurementScaleEnum> AvailableMeasurementScales { get; } = new List<MeasurementScaleEnum>()
        {
            MeasurementScaleEnum.English,
            MeasurementScaleEnum.Metric
        };

        /// <summary>
        /// Passed into background updates when a new child gets its id, and into the
        /// CreateChildViewModel that supplies a blank child.
        /// </summary>
        private readonly ConfigureBackgroundSettingsViewModel _configureBackgroundSettingsVm;

        public MainSettingsViewModel(INavigationService navigationService, ConfigureBackgroundSettingsViewModel configureBackgroundSettingsVm)
            : base(navigationService)
        {
            _configureBackgroundSettingsVm = configureBackgroundSettingsVm;
        }

        /// <summary>
        /// Returns the global settings instance on every read instead of a copy, so anything
        /// changed through it changes the whole app.
        /// </summary>
        public ApplicationSettings ApplicationSettings
        {
            get { return GlobalSettings.AppSettings; }
        }

        public MeasurementScaleEnum SelectedMeasurementScale
        {
            get
            {
                // The enum is rebuilt from the UseMetric flag on each read, so it always matches
                // the stored account even if another screen changed it.
                return GlobalSettings.AppSettings.UserAccount.UseMetric
                    ? MeasurementScaleEnum.Metric
                    : MeasurementScaleEnum.English;
            }

            set
            {
                // Any value other than Metric stores false, which reads back as English.
                GlobalSettings.AppSettings.UserAccount.UseMetric = (value == MeasurementScaleEnum.Metric);
                // Persists at once on every pick, with no separate save step or sync.
                GlobalSettings.AppSettings.SaveUserAccount();
                RaisePropertyChanged("SelectedMeasurementScale");
                // The string property derives from the same flag and has no setter, so it only
                // updates when this setter raises its name.
                RaisePropertyChanged("SelectedMeasurementScaleAsString");
            }
        }

        public string SelectedMeasurementScaleAsString
        {
            get
            {
                // Read-only localized label built from the same flag as SelectedMeasurementScale.
                return GlobalSettings.AppSettings.UserAccount.UseMetric
                    ? Locale_MainSettings.MeasurementScale_Metric
                    : Locale_MainSettings.MeasurementScale_English;
            }
        }

        private List<MainPageTabTypeEnum> _availableMainPageTabs;

        public List<MainPageTabTypeEnum> AvailableMainPageTabs
        {
            get
            {
                // Built on first read and then reused, so bindings keep the same list instance.
                return _availableMainPageTabs ??
                       (_availableMainPageTabs = new List<MainPageTabTypeEnum>()
                       {
                           MainPageTabTypeEnum.Favorites,
                           MainPageTabTypeEnum.Journal,
                           MainPageTabTypeEnum.StatSummary,
                           MainPageTabTypeEnum.Glance
                       });
            }
        }

        private List<GlanceItemDetailActionEnum> _availableGlanceItemDetailActions;

        public List<GlanceItemDetailActionEnum> AvailableGlanceItemDetailActions
        {
            get
            {
                return _availableGlanceItemDetailActions ??
                       (_availableGlanceItemDetailActions = new List<GlanceItemDetailActionEnum>()
                       {
                           GlanceItemDetailActionEnum.AddNew,
                           GlanceItemDetailActionEnum.ShowPopUp,
                           GlanceItemDetailActionEnum.ViewHistory
                       });
            }
        }

        #region Family Panel

        public bool ShowFamilyPanel
        {
            // True only when the account owns a family. This class raises no change notification
            // for it.
            get { return GlobalSettings.AppSettings.OwnerOfFamily != null; }
        }

        #region Active Children

        public List<Child> ActiveChildren
        {
            get
            {
                // Builds a new filtered list on every read, or an empty list when there is no
                // owner family. Views refresh only when ActiveChildren is raised after a change.
                return GlobalSettings.AppSettings.OwnerOfFamily == null
                    ? new List<Child>()
                    : GlobalSettings.AppSettings.OwnerOfFamily.Children.Where(
                        c => (c.IsInactive == false)).ToList();
            }
        }

        #region Edit Child

        /// <summary>
        /// _selectedChild is the original object inside the family's list. The form edits
        /// _copyOfSelectedChildToEdit, so a cancelled edit leaves the original untouched.
        /// </summary>
        private Child _selectedChild;
        private Child _copyOfSelectedChildToEdit;

        public Child CopyOfSelectedChildToEdit
        {
            get { return _copyOfSelectedChildToEdit; }

            set
            {
                // Compares references, so assigning a different object with the same data still
                // raises the change.
                if (ReferenceEquals(_copyOfSelectedChildToEdit, value))
                {
                    return;
                }

                _copyOfSelectedChildToEdit = value;
                RaisePropertyChanged("CopyOfSelectedChildToEdit");
            }
        }

        /// <summary>
        /// The form binds to the copy. The original is kept so a later save can write the copy's
        /// values back onto it.
        /// </summary>
        public void SelectChildToEdit(Child selectedChild)
        {
            Child newCopiedChild = new Child();
            newCopiedChild.CopyFromAnother(selectedChild);
            CopyOfSelectedChildToEdit = newCopiedChild;

            _selectedChild = selectedChild;
        }

        /// <summary>
        /// Call after the edit window closes. Both fields become null, so a save or inactivate
        /// after this point has no child to work on.
        /// </summary>
        public void SelectChildToEditCompleted()
        {
            _selectedChild = null;
            CopyOfSelectedChildToEdit = null;
        }

        private RelayCommand _saveEditSelectedChildCommand;

        public RelayCommand SaveEditSelectedChildCommand
        {
            get
            {
                // RelayCommand takes an Action, so the awaitable save is wrapped in an async
                // lambda built once and cached.
                return _saveEditSelectedChildCommand ??
                       (_saveEditSelectedChildCommand = new RelayCommand(async () => { await SaveEditSelectedChild(); }));
            }
        }

        /// <summary>
        /// Validates, rejects a future birthdate, stamps the update time, then branches on ChildId.
        /// An empty id adds a new child, otherwise the original is overwritten. After that it saves
        /// the account, refreshes listeners, closes the window and starts a sync.
        /// </summary>
        public async Task SaveEditSelectedChild()
        {
            //Validate Everything
            CopyOfSelectedChildToEdit.ValidateEntity();

            //Do Not Persist Unless Valid
            if (CopyOfSelectedChildToEdit.HasErrors)
            {
                // Returns before any setting or original object is touched, so a failed validation
                // changes nothing.
                GlobalServices.NotificationService.DisplayMessage(Locale_Shared.Notification_Entity_Validation_Failed_Message,
                    Locale_Shared.Notification_Entity_Validation_Failed_Caption);
                _navigationService.ScrollToTop();
                return;
            }

            // A null birthdate passes. The check compares against the current date and time, so a
            // birthdate tomorrow shows the prompt and returns without saving.
            if (CopyOfSelectedChildToEdit.BirthDate != null &&
                CopyOfSelectedChildToEdit.BirthDate > DateTime.Now)
            {
                await GlobalServices.NotificationService.DisplayMessageWithPromptAsync(Locale_CreateChild.Notify_Future_Birthdate_NotValid_Caption,
                    Locale_CreateChild.Notify_Future_Birthdate_NotValid_Message, new string[] { Locale_Shared.OkButtonLabel });
                _navigationService.ScrollToTop();
                return;
            }

            CopyOfSelectedChildToEdit.LastUpdatedOn = DateTime.Now;

            var appSettings = GlobalSettings.AppSettings;

            // An empty id marks a child from CreateNewChildForEdit that has never been saved. It
            // gets a fresh Guid before the background settings, which use that id, are updated.
            if (CopyOfSelectedChildToEdit.ChildId == Guid.Empty)
            {
                //New
                CopyOfSelectedChildToEdit.ChildId = Guid.NewGuid();
                
                await _configureBackgroundSettingsVm.UpdateBackgroundSettingsForNewChild(CopyOfSelectedChildToEdit.ChildId);

                var ownerOfFamily = appSettings.OwnerOfFamily;
                // The working copy object itself joins the owner family's list and then becomes
                // the selected child.
                ownerOfFamily.Children.Add(CopyOfSelectedChildToEdit);
                
                await appSettings.SwitchSelectedChildAndFamily(CopyOfSelectedChildToEdit, ownerOfFamily);
                // The nullable feeding flags are compared with true, so a null flag counts as
                // false when defaulting favorites.
                CreateChildViewModel.DefaultFavoriteMenuItemsForSelectedChild(CopyOfSelectedChildToEdit.IsBottleFeeding == true, CopyOfSelectedChildToEdit.IsBreastFeeding == true);
            }
            else
            {
                //Update
                _selectedChild.CopyFromAnother(CopyOfSelectedChildToEdit);
            }

            appSettings.SaveUserAccount();

            //If the person is saving the active child, we need to trigger global update
            if (appSettings.SelectedChild.Equals(_selectedChild))
            {
                appSettings.RaisePropertyChanged("SelectedChild");
            }

            // ActiveChildren builds a new list on its next read, so raising it is enough to show
            // an added or renamed child.
            RaisePropertyChanged("ActiveChildren");

            // The view closes the edit window when it receives this exact string, so the text must
            // match what it listens for.
            Messenger.Default.Send<string>("CloseEditChildWindow");
           
            // Started without await and with displayError false, so the save returns before the
            // sync finishes and sync failures are not shown.
            SyncNow(false);
        }

        public void CancelEditSelectedChild()
        {
            // Only closes the window. The working copy is dropped later by
            // SelectChildToEditCompleted.
            Messenger.Default.Send<string>("CloseEditChildWindow");
        }

        #endregion

        #region Inactivate Child On Edit

        private RelayCommand _inactivateChildToEditCommand;

        public RelayCommand InactivateSelectedChildCommand
        {
            get
            {
                return _inactivateChildToEditCommand ??
                       (_inactivateChildToEditCommand = new RelayCommand(InactivateSelectedChild));
            }
        }

        /// <summary>
        /// Refuses a copy with no id, because a child that was never saved has nothing to
        /// inactivate. Otherwise it asks for confirmation, naming the original child.
        /// </summary>
        private void InactivateSelectedChild()
        {
            if (_copyOfSelectedChildToEdit == null || _copyOfSelectedChildToEdit.ChildId == Guid.Empty)
            {
                GlobalServices.NotificationService.DisplayMessage(Locale_MainSettings.Notification_CannotInactivateUnSavedChild_Message,
                    Locale_MainSettings.Notification_CannotInactivateUnSavedChild_Caption);
                return;
            }

            GlobalServices.NotificationService.DisplayDestructivePrompt(Locale_MainSettings.Prompt_InactivateChild_Caption,
                Locale_MainSettings.Prompt_InactivateChild_Message + " " + _selectedChild.Name,
                Locale_MainSettings.Prompt_InactivateChild_Inactivate_ButtonLabel,
                Locale_MainSettings.Prompt_InactivateChild_Cancel_ButtonLabel,
                (response) =>
                {
                    // The callback compares the returned label text, so cancel or any other answer
                    // does nothing.
                    if (response == Locale_MainSettings.Prompt_InactivateChild_Inactivate_ButtonLabel)
                    {
                        // Queued on the dispatcher so the inactivation runs after the prompt
                        // callback returns.
                        GlobalServices.DispatcherService.BeginInvoke(() => InactivateChild(_selectedChild.ChildId));
                    }
                });
        }

        #endregion

        #region Inactivate Child

        /// <summary>
        /// Finds the child by id only within the owner family, flags it inactive and stamps it. If
        /// it was the selected child, it moves the selection elsewhere. Then it saves, syncs and
        /// refreshes ActiveChildren.
        /// </summary>
        private void InactivateChild(Guid childIdToInactivate)
        {
            IsBusy = true;

            var appSettings = GlobalSettings.AppSettings;
            var ownerOfFamily = appSettings.OwnerOfFamily;
            var childToInactivate = ownerOfFamily.Children.FirstOrDefault(c => c.ChildId == childIdToInactivate);


            GlobalServices.DispatcherService.BeginInvoke(() =>
            {
            if (childToInactivate != null)
            {
                childToInactivate.IsInactive = true;
                childToInactivate.LastUpdatedOn = DateTime.Now;

                //Check if this is the active child
                if (appSettings.SelectedChild.ChildId == childIdToInactivate)
                {
                    //Need to choose another active child
                    var user = appSettings.UserAccount;

                    // Searches every family of the user, skipping families with no child list.
                    // Example: family A holds x (being inactivated) and inactive y, and family B
                    // holds active z. Then z is chosen and family B is passed with it. If no
                    // active child remains, the selection is left as it was.
                    var nextActiveChild = 
                        (user.Families.Where(f => f.Children != null).SelectMany(f => f.Children)).FirstOrDefault(
                            c => c.IsInactive == false && 
                                c.ChildId != childToInactivate.ChildId);

                    if (nextActiveChild != null)
                    {
                        appSettings.SwitchSelectedChildAndFamily(
                            nextActiveChild, 
                            user.Families.FirstOrDefault(f => f.FamilyId == nextActiveChild.FamilyId));
                    }
                }

                appSettings.SaveUserAccount();

                SyncNow(false);

                RaisePropertyChanged("ActiveChildren");
            }

            // Sits outside the null check, so the message and window close happen even when no
            // child with that id was found.
            GlobalServices.NotificationService.DisplayMessage(Locale_MainSettings.Notification_ChildInactivated_Message,
                Locale_MainSettings.Notification_ChildInactivated_Caption);

            Messenger.Default.Send<string>("CloseEditChildWindow");

            IsBusy = false;
           
            });
        }

        #endregion

        /// <summary>
        /// Uses a CreateChildViewModel only for its ChildAccount. The owner family's id is set on
        /// it, so this needs an owner family to exist. The save then treats the empty ChildId as a
        /// new child.
        /// </summary>
        public void CreateNewChildForEdit()
        {
            var tempVm = new CreateChildViewModel(_navigationService, _configureBackgroundSettingsVm);
            tempVm.ChildAccount.FamilyId = GlobalSettings.AppSettings.OwnerOfFamily.FamilyId;
            CopyOfSelectedChildToEdit = tempVm.ChildAccount;
        }

        #endregion

        #region Inactivate Children

        public List<Child> InactivateChildren
        {
            get
            {
                // Mirror of ActiveChildren: the owner family's inactive children, or an empty list
                // when there is no family.
                return GlobalSettings.AppSettings.OwnerOfFamily == null
                    ? new List<Child>()
                    : GlobalSettings.AppSettings.OwnerOfFamily.Children.Where(
                        c => c.IsInactive).ToList();
            }
        }

        /// <summary>
        /// The child picked in the activate window. ActivateChild looks it up again by id in the
        /// owner family and changes that object.
        /// </summary>
        private Child _selectedChildToActivate;
        public Child SelectedChildToActivate
        {
            get { return _selectedChildToActivate; }
            set
            {
                if (ReferenceEquals(_selectedChildToActivate, value))
                {
                    return;
                }

                _selectedChildToActivate = value;
                RaisePropertyChanged("SelectedChildToActivate");
            }
        }

        private void CancelActivateChild()
        {
            // Closes the activate window without changing any child.
            Messenger.Default.Send<string>("CloseActivateChildWindow");
        }

        private RelayCommand _activateChildCommand;

        public RelayCommand ActivateChildCommand
        {
            get
            {
                return _activateChildCommand ??
                       (_activateChildCommand = new RelayCommand(ActivateChild));
            }
        }

        private void ActivateChild()
        {
            // No selection means nothing to activate, so the busy flag is never set.
            if (_selectedChildToActivate == null)
            {
                return;
            }

            IsBusy = true;

            var activatedChild =
                GlobalSettings.AppSettings.OwnerOfFamily.Children.FirstOrDefault(c => c.ChildId == _selectedChildToActivate.ChildId);
            activatedChild.IsInactive = false;
            activatedChild.LastUpdatedOn = DateTime.Now;
            GlobalSettings.AppSettings.SaveUserAccount();

            SyncNow(false);

            RaisePropertyChanged("ActiveChildren");
            // Raised on the global settings so listeners outside this screen re-read the selected
            // child too.
            GlobalSettings.AppSettings.RaisePropertyChanged("SelectedChild");

            GlobalServices.NotificationService.DisplayMessage(Locale_MainSettings.Notification_ChildActivated_Message,
                Locale_MainSettings.Notification_ChildActivated_Caption);

            Messenger.Default.Send<string>("CloseActivateChildWindow");
            IsBusy = false;
        }

        public void ActivateChildCompleted()
        {
            // Sets the field directly, so no change notification is raised when the selection
            // clears.
            _selectedChildToActivate = null;
        }

        #endregion

        #endregion

        #region User And Family Copies

        //Copies of user and family to edit.
        private User _userAccount;
        /// <summary>
        /// The working copy of the user bound by the edit form. It is not the global account.
        /// </summary>
        public User UserAccount
        {
            get { return _userAccount; }
            set
            {
                if (ReferenceEquals(_userAccount, value))
                {
                    return;
                }

                _userAccount = value;
                RaisePropertyChanged("UserAccount");
            }
        }

        private Family _familyAccount;
        public Family FamilyAccount
        {
            get { return _familyAccount; }
            set
            {
                if (ReferenceEquals(_familyAccount, value))
                {
                    return;
                }

                _familyAccount = value;
                RaisePropertyChanged("FamilyAccount");
            }
        }

        #region Save Changes to User And Family

        /// <summary>
        /// Copies into new objects, so the form edits detached copies. With no owner family,
        /// FamilyAccount stays a blank Family, so the form still has an object to bind to.
        /// </summary>
        public void CopyUserAndFamilyForEdit()
        {
            var userCopy = new User();
            var familyCopy = new Family();

            var appSettings = GlobalSettings.AppSettings;

            userCopy.CopyFromAnother(appSettings.UserAccount);

            if (appSettings.OwnerOfFamily != null)
            {
                familyCopy.CopyFromAnother(appSettings.OwnerOfFamily);
            }

            UserAccount = userCopy;
            FamilyAccount = familyCopy;
        }

        private RelayCommand _saveEditUserAndFamilyCommand;

        public RelayCommand SaveEditUserAndFamilyCommand
        {
            get
            {
                return _saveEditUserAndFamilyCommand ??
                       (_saveEditUserAndFamilyCommand = new RelayCommand(SaveEditUserAndFamily));
            }
        }

        /// <summary>
        /// Needs CopyUserAndFamilyForEdit to have run first. It validates both copies, but family
        /// errors block the save only for an owner. For example, a user with no family whose blank
        /// FamilyAccount fails validation still saves.
        /// </summary>
        public void SaveEditUserAndFamily()
        {
            var appSettings = GlobalSettings.AppSettings;

            //Not all profiles have a 'family', so check if an 'ownerOfFamily' exists first
            //and use the family only when the result is not null.

            var ownerOfFamily = appSettings.OwnerOfFamily;

            bool isOwner = ownerOfFamily != null;

            //Validate Everything
            UserAccount.ValidateEntity();
            FamilyAccount.ValidateEntity();

            //Do Not Persist Unless Valid
            if (UserAccount.HasErrors || (isOwner && FamilyAccount.HasErrors))
            {
                GlobalServices.NotificationService.DisplayMessage(Locale_Shared.Notification_Entity_Validation_Failed_Message,
                    Locale_Shared.Notification_Entity_Validation_Failed_Caption);
                return;
            }

            //Persist and change the 'LastUpdatedOn'
            UserAccount.LastUpdatedOn = DateTime.Now;
            // Writes the validated copy onto the global account object instead of replacing it, so
            // existing references stay valid.
            appSettings.UserAccount.CopyFromAnother(UserAccount);

            //A profile may not own any family
            if (isOwner)
            {
                FamilyAccount.LastUpdatedOn = DateTime.Now;
                appSettings.OwnerOfFamily.CopyFromAnother(FamilyAccount);
            }

            appSettings.SaveUserAccount();

            // Closes the window before the sync starts. The copies are cleared later by
            // SelectUserAndFamilyEditCompleted.
            Messenger.Default.Send<string>("CloseEditUserFamilyWindow");

            SyncNow(false);
        }

        private void CancelEditUserAndFamily()
        {
            // Closes the window only. The copies are discarded by
            // SelectUserAndFamilyEditCompleted.
            Messenger.Default.Send<string>("CloseEditUserFamilyWindow");
        }

        public void SelectUserAndFamilyEditCompleted()
        {
            // Clears both copies after the window closes. A save after this point has nothing to
            // validate.
            UserAccount = null;
            FamilyAccount = null;
        }

        #endregion

        #endregion

        #region Delete Profile

        /// <summary>
        /// Set from the server's CanDelete answer before the delete page opens, so that page can
        /// bind to it.
        /// </summary>
        private bool _canAutoDeleteProfile;
        public bool CanAutoDeleteProfile
        {
            get { return _canAutoDeleteProfile; }

            set
            {
                if (value == _canAutoDeleteProfile) return;
                _canAutoDeleteProfile = value;
                RaisePropertyChanged("CanAutoDeleteProfile");
            }
        }

        private RelayCommand<object> _deleteProfileCommand;

        public RelayCommand<object> DeleteProfileCommand
        {
            get
            {
                return _deleteProfileCommand ?? (_deleteProfileCommand = new RelayCommand<object>((param =>
                {
                    // Only the exact string "True" counts as coming from the delete page. Null,
                    // "true" or any other value means false.
                    DeleteProfile(isFromDeletePage: (param as string) == "True");
                })));
            }
        }

        /// <summary>
        /// Runs in two passes. From settings (false) it asks the server and opens the delete page.
        /// From the delete page (true) it confirms and deletes server data and then local data. If
        /// the server does not allow automatic deletion, or deletion fails or throws, it falls back
        /// to a prefilled deletion email. A user the server does not know just has local data
        /// wiped.
        /// </summary>
        async void DeleteProfile(bool isFromDeletePage)
        {
            var settings = GlobalSettings.AppSettings;

            var analyticsDetails = new Dictionary<string, string>
            {
                {"ActivityCount", settings.MarketingAnalytics.ActivitiesRecordedCount.ToString()  },
                {"DaysOfUsage", (DateTime.Now - settings.UserAccount.CreatedOn).Days.ToString(CultureInfo.InvariantCulture) },
                {"IsFromDeletePage", isFromDeletePage.ToString() },
            };

            GlobalServices.Analytics.TrackEvent("Profile", "DeleteProfileTapped", analyticsDetails);

            var notificationService = GlobalServices.NotificationService;

            // Returns before the busy flag is set, so no server call is attempted offline.
            if (!GlobalServices.DeviceInfoService.IsNetworkAvailable)
            {
                GlobalServices.Analytics.TrackEvent("Profile", "NoInternet", analyticsDetails);
                await notificationService.DisplayMessageWithPromptAsync(Locale_DeleteProfile.Notification_NoInternet_Caption,
                    Locale_DeleteProfile.Notification_NoInternet_Message, new[] { Locale_Shared.OkButtonLabel });
                return;
            }

            IsBusy = true;
            try
            {
                var user = settings.UserAccount;
                var registrationService = GlobalServices.RegistrationService;

                var response = await registrationService.CanDeleteProfile(user, instanceId: settings.DeviceInfo.InstanceId);

                if (response.WasUserFound == false)
                {
                    GlobalServices.Analytics.TrackEvent("Profile", "UserNotFound", analyticsDetails);
                    await notificationService.DisplayMessageWithPromptAsync(Locale_DeleteProfile.Notification_UserNotFoundOnServer_Caption,
                        Locale_DeleteProfile.Notification_UserNotFoundOnServer_Message, new[] { Locale_Shared.OkButtonLabel });
                    // The server has no such user, so only local data is left to remove.
                    await DeleteAllLocalData(analyticsDetails);
                    return;
                }

                CanAutoDeleteProfile = response.CanDelete;

                if (isFromDeletePage == false)
                {
                    // The first pass ends here. The delete page calls back with "True" to
                    // continue.
                    await _navigationService.NavigateToAsync(GlobalConstants.Pages.Settings.Main.DeleteProfilePage);
                    return;
                }

                if (CanAutoDeleteProfile)
                {
                    // Counts as confirmed only if the returned label equals the delete button
                    // label.
                    bool confirmedDelete = await notificationService.DisplayMessageWithPromptAsync(Locale_DeleteProfile.Notification_ConfirmDataDeletion_Caption,
                        Locale_DeleteProfile.Notification_ConfirmDataDeletion_Message, new[] { Locale_DeleteProfile.Notification_ConfirmDataDelete_DeleteButtonLabel, Locale_Shared.AppBar_Cancel }) 
                        == Locale_DeleteProfile.Notification_ConfirmDataDelete_DeleteButtonLabel;

                    // The dictionary is built fresh on each call, so adding this key cannot
                    // collide.
                    analyticsDetails.Add("TappedDeleteOnConfirmation", confirmedDelete.ToString());
                    GlobalServices.Analytics.TrackEvent("Profile", "DeletePromptDisplayed", analyticsDetails);

                    if (confirmedDelete == false)
                    {
                        return;
                    }

                    response = await registrationService.PerformDeleteProfileAndData(user, instanceId: settings.DeviceInfo.InstanceId);

                    if (response.WasDeletionSuccessful)
                    {
                        await DeleteAllLocalData(analyticsDetails);
                        return;
                    }

                    await GlobalServices.NotificationService.DisplayMessageWithPromptAsync(Locale_DeleteProfile.Notification_DeleteData_Error_Caption,
                        Locale_DeleteProfile.Notification_DeleteData_Error_Message, new[] { Locale_Shared.OkButtonLabel });
                    // Server deletion did not succeed, so the user is offered the email request
                    // instead.
                    await SendDeleteAccountAndDataEmail(settings, analyticsDetails);
                }
                else
                {
                    await SendDeleteAccountAndDataEmail(settings, analyticsDetails);
                }
            }
            catch (Exception ex)
            {
                // Any exception in the server steps is logged and turned into the same error
                // prompt plus deletion email.
                GlobalServices.Analytics.TrackError(ex, analyticsDetails, true);
                GlobalServices.Analytics.TrackKnownErrorEvent("DeleteProfile", ex, analyticsDetails);
                await GlobalServices.NotificationService.DisplayMessageWithPromptAsync(Locale_DeleteProfile.Notification_DeleteData_Error_Caption,
                    Locale_DeleteProfile.Notification_DeleteData_Error_Message, new[] { Locale_Shared.OkButtonLabel });
                await SendDeleteAccountAndDataEmail(settings, analyticsDetails);
            }
            finally
            {
                // Clears the busy flag on every path after it was set, including the early returns
                // inside the try.
                IsBusy = false;
            }
        }

        /// <summary>
        /// Works synchronously and returns a completed task so callers can await it. The subject
        /// uses the first 8 characters of the user id; for example, an id beginning "3f2a9c10-"
        /// gives "3F2A9C10".
        /// </summary>
        Task SendDeleteAccountAndDataEmail(ApplicationSettings appSettings, Dictionary<string, string> analyticsDetails)
        {
            var userId = appSettings.UserAccount.UserId.ToString();
            GlobalServices.Analytics.TrackEvent("Profile", "SendDeleteEmail", analyticsDetails);
            GlobalServices.CommunicationService.OpenNativeEmail(
                   "care@helpdesk.example",
                   "DalbeTro Care - TicketId: " + userId.Substring(0, 8).ToUpperInvariant(),
                   "Please delete my profile and data." +
                       Environment.NewLine + Environment.NewLine +
                       "------------" + Environment.NewLine +
                       "User Id " + userId,
                   attachments: null);

            return Task.FromResult(true);
        }
        
        /// <summary>
        /// Removes a directory through the file store, logs the deletion, then navigates to the
        /// completion page.
        /// </summary>
        async Task DeleteAllLocalData(Dictionary<string, string> analyticsDetails)
        {
            await GlobalServices.FileStore.DeleteDirectoryAsync("");
            GlobalServices.Analytics.TrackEvent("Profile", "DataDeleted", analyticsDetails);
            await _navigationService.NavigateToAsync(GlobalConstants.Pages.Settings.Main.DeleteProfileAndDataCompletePage);
        }
        #endregion

        #region Sync

        private RelayCommand _syncNowRelayCommand;

        public RelayCommand SyncNowRelayCommand
        {
            // The button passes displayError true, unlike internal calls after saves. The returned
            // Task is dropped by the Action lambda.
            get { return _syncNowRelayCommand ?? (_syncNowRelayCommand = new RelayCommand(() => SyncNow(displayError: true))); }
        }

        async Task SyncNow(bool displayError)
        {
            // The continuation does not need the UI context, and nothing here runs after the
            // await.
            await ViewModelLocator.CheckAndPeformInitialSyncingAsync(displayError, false).ConfigureAwait(continueOnCapturedContext: false);
        }

        #endregion

        #region Contact Us

        public string VersionNumber { get { return GlobalServices.DeviceInfoService.AppVersion; } }

        /// <summary>
        /// Read once when this view model is built. A later change to the account's user id does
        /// not show here.
        /// </summary>
        private Guid _userId = GlobalSettings.AppSettings.UserAccount.UserId;
        public Guid UserId { get { return _userId; } }

        /// <summary>
        /// The blank lines at the top of the body leave room for the user's text above a diagnostic
        /// footer with version, instance id, install id and user id. The subject is built the same
        /// way as in the deletion email.
        /// </summary>
        public void OpenContactSupportEmail()
        {
            GlobalServices.CommunicationService.OpenNativeEmail(
                "care@helpdesk.example",
                "DalbeTro Care - TicketId: " + UserId.ToString().Substring(0, 8).ToUpperInvariant(),
                Environment.NewLine + Environment.NewLine + Environment.NewLine +
                Environment.NewLine + Environment.NewLine + Environment.NewLine +
                "------------" + Environment.NewLine +
                "Version " + VersionNumber + Environment.NewLine +
                "Instance Id " + GlobalSettings.AppSettings.DeviceInfo.InstanceId + Environment.NewLine +
                "Install Id " + GlobalServices.Analytics.InstallId + Environment.NewLine +
                "User Id " + UserId.ToString() + Environment.NewLine,
                attachments: null);
        }
        #endregion
    }
}
