/*
 * Drives the onboarding form that creates or updates one child in the currently selected family.
 * The constructor seeds a blank child, taking its metric flags from the user account, and
 * subscribes to two messenger messages that record whether the color and background settings
 * screens were opened. Both commands call CreateChildFromRegistration. It validates the child, may
 * prompt the user, then saves through the registration service. It then either resets the form for
 * another child or adds default favorite menu items and sends an init message. Scrolling is
 * requested by raising property-changed with the ScrollToTop name, not through a real property.
 */
using System;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using FenraVel.Common.PCL.ViewModels.Messages;
using FenraVel.Common.PCL.ViewModels.Settings.Main;
using FenraVel.Common.Services;
using FenraVel.Contracts.Services.Navigation;
using FenraVel.Contracts.Services.Stores;
using FenraVel.Models.Enums;
using FenraVel.Models.Setting;
using FenraVel.Resx.Settings.StartUp;
using FenraVel.Resx.Shared;
using FenraVel.ViewModels.Base;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using FenraVel.Models.Health;
using FenraVel.Resx.Settings.Main;

namespace FenraVel.ViewModels.Settings.StartUp
{
    public class CreateChildViewModel : BrimebexViewModelBase
    {
        /// <summary>
        /// Not a real property: this name is raised through property-changed so a view listening
        /// for it can scroll the form back to the top.
        /// </summary>
        public const string             ScrollToTopINPC         = "ScrollToTop";
        
        /// <summary>
        /// ARGB hex color given to every newly seeded child.
        /// </summary>
        private const string            DefaultColor            = "#FF0570DE";
        
        /// <summary>
        /// Used only to store background settings under the new child's id, before the child itself
        /// is created.
        /// </summary>
        private readonly ConfigureBackgroundSettingsViewModel _configureBackgroundSettingsVm;
        
        /// <summary>
        /// Set to true by the messenger handlers and never reset in this class. While either flag
        /// is false, saving first asks whether to customize color and background.
        /// </summary>
        private bool                    _userViewedColorSettings;
        private bool                    _userViewedBackgroundSettings;
                                        
        private Child                   _childAccount;
        private List<GenderEnum>        _genderEnums;
        private List<GenderEnum>        _unspecifiedGrowthChartGenders;
        private List<BloodTypeEnum>     _bloodTypeEnums;
        private bool                    _hideVitalStats;
        
        public CreateChildViewModel(INavigationService navigationService,
                                    ConfigureBackgroundSettingsViewModel configureBackgroundSettingsVm)
                        : base(navigationService)
        {
            _configureBackgroundSettingsVm = configureBackgroundSettingsVm;
            
            // InitNewChild reads GlobalSettings.AppSettings.UserAccount, so the account must
            // already be loaded when this view model is built.
            InitNewChild();
            
            RegisterMessage();
        }
        
        private void RegisterMessage()
        {
            // The handlers ignore the message contents; receiving a message at all marks that
            // screen as viewed.
            Messenger.Default.Register<UserViewingColorSettingsMessage>(this,
                                                                        m => _userViewedColorSettings = true);
            Messenger.Default.Register<UserViewingBackgroundSettingsMessage>(this,
                                                                             m => _userViewedBackgroundSettings = true);
        }

        private void InitNewChild()
        {
            // Length and weight units follow the account's metric choice, while head measurement
            // is always flagged metric.
            bool useMetric = GlobalSettings.AppSettings.UserAccount.UseMetric;
           
            ChildAccount = new Child
            {
                  LastUpdatedOn   = DateTime.Now
                 ,Gender          = GenderEnum.Unknown
                 ,Color           = DefaultColor
                 ,BirthVitalStat  = new VitalStat
                 {
                      VitalStatId    = Guid.NewGuid()
                     ,CreatedOn      = DateTime.Now
                     ,RecordedOn     = DateTime.Now
                     ,IsHeadMetric   = true
                     ,IsLengthMetric = useMetric
                     ,IsWeightMetric = useMetric
                 }
            };
            
            // Beta builds prefill the name, so the name validation passes without typing.
            if (GlobalSettings.IsBetaVersion)
            {
                ChildAccount.Name = "Beta Test Baby";
            }

            HideVitalStats = true;

            // The fresh child has not been validated yet, so these are raised to make bindings
            // re-read its validation state.
            ChildAccount.RaisePropertyChanged("HasNoErrors");
            ChildAccount.RaisePropertyChanged("HasErrors");
        }
        
        public Child ChildAccount
        {
            get
            {
                return _childAccount;
            }
            set
            {
                // Reference comparison: assigning the same instance raises no notification.
                if (_childAccount != value)
                {
                    _childAccount = value;
                    RaisePropertyChanged("ChildAccount");
                }
            }
        }
        
        public List<GenderEnum> GenderEnums
        {
            get
            {
                // Built on first read and cached; this order is the order the list is offered in.
                return _genderEnums ?? (_genderEnums = new List<GenderEnum>
                {
                      GenderEnum.Unknown
                     ,GenderEnum.Female
                     ,GenderEnum.Male
                     ,GenderEnum.Unspecified
                });
            }
        }

        public List<GenderEnum> UnspecifiedGrowthChartGenders
        {
            get
            {
                // Built on first read and cached. Holds three values; Male is not among them.
                return _unspecifiedGrowthChartGenders ?? (_unspecifiedGrowthChartGenders = new List<GenderEnum>()
                {
                    GenderEnum.Unspecified,
                    GenderEnum.Unknown,
                    GenderEnum.Female
                });
            }
        }

        public List<BloodTypeEnum> BloodTypeEnums
        {
            get
            {
                return _bloodTypeEnums ?? (_bloodTypeEnums = new List<BloodTypeEnum>()
                {
                     BloodTypeEnum.Unknown
                    ,BloodTypeEnum.O_Positive, BloodTypeEnum.O_Negative
                    ,BloodTypeEnum.A_Positive, BloodTypeEnum.A_Negative
                    ,BloodTypeEnum.B_Positive, BloodTypeEnum.B_Negative
                    ,BloodTypeEnum.AB_Positive,BloodTypeEnum.AB_Negative
                });
            }
        }

        public bool IsFirstChildInFamily
        {
            get
            {
                // True when any link from the settings down to the selected family's children is
                // missing, or the collection is empty. It is re-raised after a child is added,
                // because nothing else notifies this change.
                if (GlobalSettings.AppSettings == null 
                    || GlobalSettings.AppSettings.SelectedFamily == null
                    || GlobalSettings.AppSettings.SelectedFamily.Children == null
                    || GlobalSettings.AppSettings.SelectedFamily.Children.Count == 0)
                {
                    return true;
                }
                
                return false;
            }
        }
        
        public bool HideVitalStats
        {
            get
            {
                return _hideVitalStats;
            }
            set
            {
                if (_hideVitalStats == value)
                    return;

                _hideVitalStats = value;
                RaisePropertyChanged("HideVitalStats");
            }
        }
                
        private RelayCommand _addAnotherCommand;
        public RelayCommand AddAnotherCommand
        {
            get
            {
                // The returned task is not awaited. A second tap while a save is running is
                // stopped by the IsBusy check at the top of the method.
                return _addAnotherCommand ?? (_addAnotherCommand = new RelayCommand(() =>
                {
                    CreateChildFromRegistration(true); 
                }));
            }
        }

        private RelayCommand _allDoneCommand;
        public RelayCommand AllDoneCommand
        {
            get
            {
                return _allDoneCommand ?? (_allDoneCommand = new RelayCommand(() =>
                {
                    CreateChildFromRegistration(false);
                }));
            }
        }

        private async Task CreateChildFromRegistration(bool addAnotherAfterCreate)
        {
            // Re-entry guard. The validation and prompt exits below return before IsBusy is set,
            // so the form stays usable after them.
            if (IsBusy)
                return;
            
            ChildAccount.ValidateEntity();

            if (ChildAccount.HasErrors)
            {
                GlobalServices.NotificationService.DisplayMessage(
                    Locale_Shared.Notification_Entity_Validation_Failed_Message + GetPropertiesWithErrors(), 
                    Locale_Shared.Notification_Entity_Validation_Failed_Caption);
                
                ScrollToTop();
                
                return;
            }
            
            // Compared against local time; a birth date later than now is rejected with a single
            // OK prompt.
            if (ChildAccount.BirthDate.HasValue && ChildAccount.BirthDate > DateTime.Now)
            {
                await GlobalServices.NotificationService.DisplayMessageWithPromptAsync(
                        Locale_CreateChild.Notify_Future_Birthdate_NotValid_Caption, 
                        Locale_CreateChild.Notify_Future_Birthdate_NotValid_Message,
                        new[] { Locale_Shared.OkButtonLabel });

                ScrollToTop();
                
                return;
            }

            // The prompt shows if either settings screen was not visited. The chosen label is
            // compared to the Yes label. Yes abandons this save and scrolls up so the user can
            // customize; No continues saving.
            if (!_userViewedColorSettings || !_userViewedBackgroundSettings)
            {
                bool useColorAndBackground = await GlobalServices.NotificationService.DisplayMessageWithPromptAsync(
                                                    Locale_CreateChild.Prompt_CustomizeColorAndBackground_Title,
                                                    Locale_CreateChild.Prompt_CustomizeColorAndBackground_Message,
                                                    new[]
                                                    {
                                                        Locale_Shared.Notification_Yes_ButtonLabel,
                                                        Locale_Shared.Notification_No_ButtonLabel
                                                    }) == Locale_Shared.Notification_Yes_ButtonLabel;
                
                // The answer is sent as the bool's string form, "True" or "False".
                GlobalServices.Analytics
                    .TrackEventDuringOnboarding("AddChildColorAndBackground", 
                                                new Dictionary<string, string> { { "IsYesSelected", useColorAndBackground.ToString() } });
                
                if (useColorAndBackground)
                {
                    ScrollToTop();
                    return;
                }
            }
            
            IsBusy = true;
            
            Child child = null;
            Exception exception = null;
            
            try
            {
                // If SelectedFamily is null this throws, and the catch below reports it like any
                // other save failure.
                ChildAccount.FamilyId = GlobalSettings.AppSettings.SelectedFamily.FamilyId;
                
                // An empty id means the child has not been saved yet. The id is assigned before
                // the service call because the background settings are stored under it.
                if (ChildAccount.ChildId == Guid.Empty)
                {
                    GlobalServices.Analytics.TrackEvent("Onboarding", "Starting to Create Child");
                    
                    ChildAccount.ChildId = Guid.NewGuid();
                        
                    await _configureBackgroundSettingsVm.UpdateBackgroundSettingsForNewChild(ChildAccount.ChildId);
                    
                    child = await GlobalServices.RegistrationService.CreateChild(ChildAccount);
                }
                else
                {
                    GlobalServices.Analytics.TrackEvent("Onboarding", "Starting to Update Child");
                    
                    child = await GlobalServices.RegistrationService.UpdateChild(ChildAccount);
                }
            }
            catch (Exception e)
            {
                exception = e;
                GlobalServices.Analytics.TrackError(e, 
                                                    "Method", 
                                                    nameof(CreateChildFromRegistration),
                                                    true);
            }
            
            // A null result and an exception both count as failure. The exception text is appended
            // to the localized message, or nothing when there was no exception.
            if (child == null || exception != null)
            {
                string message = exception != null ? exception.Message : string.Empty;
                
                // Clearing the id sends the next attempt through the create path again, with a new
                // id and new background settings.
                if (child == null)
                    ChildAccount.ChildId = Guid.Empty;

                GlobalServices.NotificationService.DisplayMessage(Locale_CreateChild.Notify_CreateNewChildFailed + message, 
                                                                  Locale_CreateChild.Notify_CreateNewChildFailedCaption);
                IsBusy = false;
                return;
            }
            
            // The child returned by the service, not ChildAccount, is the one added to the family
            // and selected.
            Family selectedFamily = GlobalSettings.AppSettings.SelectedFamily;
                
            if (selectedFamily.Children == null)
            {
                selectedFamily.Children = new ObservableCollection<Child>();
            }
            
            selectedFamily.Children.Add(child);
            
            GlobalSettings.AppSettings.SaveUserAccount();
            
            GlobalSettings.AppSettings.SelectedChild = child;
            
            if (addAnotherAfterCreate)
            {
                // The form is reset to a new child with an empty id, so the next save creates
                // rather than updates.
                InitNewChild();
                
                RaisePropertyChanged("IsFirstChildInFamily");
                
                ScrollToTop();
                
                IsBusy = false;
                
                GlobalServices.Analytics.TrackEvent("Onboarding", "Child Created");
                GlobalServices.Analytics.TrackEvent("Onboarding", "Create Another Child");
            }
            else
            {
                // Runs the getters of three settings properties on a thread-pool thread and
                // discards their values. On this path IsBusy is left true.
                await Task.Run(() =>
                {
                    var setting = GlobalSettings.AppSettings;
                    
                    _ = setting.FavoriteMenuItemParts;
                    _ = setting.GlanceSortingMenuItemParts;
                    _ = setting.StatsSortingMenuItemParts;
                });
                
                PostCreateChildActionsFromRegistration(child);

                GlobalServices.Analytics.TrackEvent("Onboarding", "Child Created");
            }
        }
        
        /// <summary>
        /// Shared by the finish path and the cancel command: it adds the default favorites, then
        /// broadcasts InitSystemMessage with true.
        /// </summary>
        private static void PostCreateChildActionsFromRegistration(Child child)
        {
            DefaultFavoriteMenuItemsForSelectedChild(child.IsBottleFeeding, child.IsBreastFeeding);
            
            Messenger.Default.Send(new InitSystemMessage(true));
        }
        
        private void ScrollToTop()
        {
            RaisePropertyChanged(ScrollToTopINPC);
        }
        
        /// <summary>
        /// Gets error message from properties that contain errors
        /// </summary>
        private string GetPropertiesWithErrors()
        {
            // Two blank lines separate this text from the generic validation message it is
            // appended to. Only errors on Name are collected, labelled with the localized name
            // label; a null result means Name has no error.
            var stbErrorMessage = new System.Text.StringBuilder();
            
            stbErrorMessage.AppendLine();
            stbErrorMessage.AppendLine();
            
            string errorMessage = ChildAccount.GetPropertyErrorsAsString(nameof(Child.Name), Locale_CreateChild.NameLabel);
            
            if (errorMessage != null)
            {
                stbErrorMessage.AppendLine(errorMessage);
            }

            return stbErrorMessage.ToString();
        }
        
        public static void DefaultFavoriteMenuItemsForSelectedChild(bool isBottleFeeding, bool isBreastFeeding)
        {
            // The list is read, extended and assigned back, so the setting's setter runs. No check
            // for existing entries is made, so each call appends the same four items again.
            var menuItemParts = GlobalSettings.AppSettings.FavoriteMenuItemParts;
            
            menuItemParts.Add(new MenuItemPart { MenuItemId = global::FenraVel.Contracts.Services.Stores.ApplicationSettings.ValidMenuItems.AllFeedings, Rank = 3 });
            menuItemParts.Add(new MenuItemPart { MenuItemId = global::FenraVel.Contracts.Services.Stores.ApplicationSettings.ValidMenuItems.ManualVitalStat, Rank = 721 });
            menuItemParts.Add(new MenuItemPart { MenuItemId = global::FenraVel.Contracts.Services.Stores.ApplicationSettings.ValidMenuItems.BreastFeeding, Rank = 750 });
            menuItemParts.Add(new MenuItemPart { MenuItemId = global::FenraVel.Contracts.Services.Stores.ApplicationSettings.ValidMenuItems.BottleFeeding, Rank = 751 });
            
            GlobalSettings.AppSettings.FavoriteMenuItemParts = menuItemParts;
            
            GlobalSettings.IsOnboarding = true;
        }
        
        /// <summary>
        /// Unlike the cached commands above, a new command is built on every read.
        /// </summary>
        public RelayCommand CancelAddCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    GlobalSettings.AppSettings.RaiseINPCForSelectedChild();

                    // Uses the child already selected in the settings, which the save path sets
                    // after a successful create.
                    PostCreateChildActionsFromRegistration(GlobalSettings.AppSettings.SelectedChild);

                    GlobalServices.Analytics.TrackEvent("Onboarding", "Cancel Add Another");
                });
            }
        }
    }
}
