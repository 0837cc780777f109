using System;
using System.Threading.Tasks;
using GalaSoft.MvvmLight.Messaging;
using FenraVel.Common.PCL.Contracts.Enums.Authentication;
using FenraVel.Common.PCL.ViewModels.Messages;
using FenraVel.Common.Services;
using FenraVel.Contracts.Services.Email;
using FenraVel.Contracts.Services.Navigation;
using FenraVel.Resx;
using FenraVel.ViewModels.Base;

namespace FenraVel.ViewModels.Settings.StartUp
{
    /// <summary>
    /// Onboarding step that signs the user in with the chosen provider. A known account is loaded
    /// and the start-up checks run again; an unknown one goes on to the register page.
    /// </summary>
    public class SelectSignInMethodViewModel : BrimebexViewModelBase
    {
        private readonly ICommunicationService _communicationService;
        private bool _existingUserSignInFlow;

        public SelectSignInMethodViewModel(INavigationService navigationService, ICommunicationService communicationService)
            : base(navigationService)
        {
            _communicationService = communicationService;
        }

        /// <summary>
        /// Set when the user came through the existing-user button of the welcome page.
        /// </summary>
        public bool ExistingUserSignInFlow
        {
            get { return _existingUserSignInFlow; }
            set
            {
                if (value == _existingUserSignInFlow) return;
                _existingUserSignInFlow = value;
                RaisePropertyChanged(nameof(ExistingUserSignInFlow));
            }
        }

        public async Task AuthenticateUser(AuthProviderTypeEnum authProviderType)
        {
            if (IsBusy) return;

            IsBusy = true;

            try
            {
                var authResult = await GlobalServices.AuthenticationService.Authenticate(authProviderType);

                // A cancelled sign-in returns quietly; a failed one tells the user why.
                if (authResult == null || !authResult.IsSuccess)
                {
                    if (authResult?.Exception != null)
                    {
                        GlobalServices.Analytics.TrackError(authResult.Exception, "SignIn", authProviderType.ToString(), isWarning: false);
                        GlobalServices.NotificationService.DisplayMessage(authResult.Exception.Message, Locale_Main.GenericErrorOccurred_NotificationCaption);
                    }
                    return;
                }

                // The register page reads the provider's profile from here.
                GlobalServices.RegistrationService.AuthResult = authResult;

                var user = await GlobalServices.RegistrationService.GetUserFromAuthResult(authResult);

                if (user == null)
                {
                    await _navigationService.NavigateToAsync(GlobalConstants.Pages.Settings.StartUp.RegisterPage);
                    return;
                }

                GlobalSettings.AppSettings.UserAccount = user;

                // The start-up checks pick the family and child, or the page that is missing.
                Messenger.Default.Send(new InitSystemMessage(true));
            }
            catch (OperationCanceledException)
            {
                // The user canceled the provider's sign-in: back to the choice of method, quietly.
            }
            catch (Exception ex)
            {
                GlobalServices.Analytics.TrackError(ex, "SignIn", authProviderType.ToString(), isWarning: false);
                GlobalServices.NotificationService.DisplayMessage(ex.Message, Locale_Main.GenericErrorOccurred_NotificationCaption);
            }
            finally
            {
                IsBusy = false;
            }
        }
    }
}
