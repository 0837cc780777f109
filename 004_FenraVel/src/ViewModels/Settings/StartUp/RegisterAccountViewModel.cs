using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using FenraVel.Common.PCL.ViewModels.Messages;
using FenraVel.Common.PCL.ViewModels.Settings.StartUp;
using FenraVel.Common.Services;
using FenraVel.Contracts.Services.Navigation;
using FenraVel.Models.Setting;
using FenraVel.Resx;
using FenraVel.Resx.Settings.Main;
using FenraVel.Resx.Shared;
using FenraVel.ViewModels.Base;

namespace FenraVel.ViewModels.Settings.StartUp
{
    /// <summary>
    /// Onboarding step that registers a new account after sign-in; when the user is creating a
    /// family, the family is created with it. The start-up checks then open the next page.
    /// </summary>
    public class RegisterAccountViewModel : BrimebexViewModelBase
    {
        private readonly PrivacyAndTOSViewModel _privacyAndTosViewModel;
        private int _selectedMeasurementScale;
        private RelayCommand _registerAccountCommand;

        public RegisterAccountViewModel(INavigationService navigationService, bool isCreatingFamily, PrivacyAndTOSViewModel privacyAndTosViewModel)
            : base(navigationService)
        {
            ShowFamilyPanel = isCreatingFamily;
            _privacyAndTosViewModel = privacyAndTosViewModel;
            UserAccount = new User();
            FamilyAccount = new Family();
        }

        public User UserAccount { get; set; }

        public Family FamilyAccount { get; set; }

        /// <summary>
        /// The family name is asked only when the user is creating a family.
        /// </summary>
        public bool ShowFamilyPanel { get; }

        /// <summary>
        /// Same order as the measurement scales of the main settings: US standard, then metric.
        /// </summary>
        public List<string> MeasurementScale { get; } = new List<string> { Locale_MainSettings.MeasurementScale_English, Locale_MainSettings.MeasurementScale_Metric };

        public int SelectedMeasurementScale
        {
            get { return _selectedMeasurementScale; }
            set
            {
                if (value == _selectedMeasurementScale) return;
                _selectedMeasurementScale = value;
                RaisePropertyChanged(nameof(SelectedMeasurementScale));
            }
        }

        public RelayCommand RegisterAccountCommand => _registerAccountCommand ?? (_registerAccountCommand = new RelayCommand(async () => await RegisterAccount()));

        public async Task RegisterAccount()
        {
            UserAccount.ValidateEntity();
            if (ShowFamilyPanel)
            {
                FamilyAccount.ValidateEntity();
            }

            if (UserAccount.HasErrors || ShowFamilyPanel && FamilyAccount.HasErrors)
            {
                GlobalServices.NotificationService.DisplayMessage(Locale_Shared.Notification_Entity_Validation_Failed_Message, Locale_Shared.Notification_Entity_Validation_Failed_Caption);
                return;
            }

            IsBusy = true;

            try
            {
                UserAccount.UseMetric = SelectedMeasurementScale == 1;

                var user = await GlobalServices.RegistrationService.RegisterUser(UserAccount);
                GlobalSettings.AppSettings.UserAccount = user;
                // The family below is created in the new account's session.
                GlobalServices.RegistrationService.UserSessionId = user.SessionId;

                await _privacyAndTosViewModel.AcceptPolicies();

                if (ShowFamilyPanel)
                {
                    FamilyAccount.OwnerId = user.UserId;
                    FamilyAccount.LastUpdatedOn = DateTime.Now;
                    var family = await GlobalServices.RegistrationService.CreateFamily(FamilyAccount);

                    if (user.Families == null)
                        user.Families = new ObservableCollection<Family>();
                    user.Families.Add(family);

                    GlobalSettings.AppSettings.UserAccount = user;
                    GlobalSettings.AppSettings.SelectedFamily = family;
                }

                // The start-up checks open the next page: the child, or joining a family.
                Messenger.Default.Send(new InitSystemMessage(true));
            }
            catch (Exception ex)
            {
                GlobalServices.Analytics.TrackError(ex, "RegisterAccount", ex.Message, isWarning: false);
                GlobalServices.NotificationService.DisplayMessage(ex.Message, Locale_Main.GenericErrorOccurred_NotificationCaption);
            }
            finally
            {
                IsBusy = false;
            }
        }
    }
}
