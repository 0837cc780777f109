/*
 * Backs the onboarding step that creates or updates the user's family. The constructor seeds a new
 * family owned by the current account. The command validates it, saves it through the registration
 * service, adds the result to the user's families and selects it. It then navigates to the
 * create-child page, whose view model reads that selected family.
 */
using System;
using FenraVel.Common.PCL.Contracts.Services.Analytics;
using FenraVel.Common.Services;
using FenraVel.Contracts.Services.Navigation;
using FenraVel.Models.Setting;
using FenraVel.Resx.Settings.Main;
using FenraVel.Resx.Settings.StartUp;
using FenraVel.Resx.Shared;
using FenraVel.ViewModels.Base;
using System.Threading.Tasks;
using GalaSoft.MvvmLight.Command;

namespace FenraVel.ViewModels.Settings.StartUp
{
    public class CreateFamilyViewModel : BrimebexViewModelBase
    {
        public CreateFamilyViewModel(INavigationService navigationService) 
                    : base(navigationService)
        {
            // Reads UserAccount at construction, so the account must already be loaded.
            FamilyAccount = new Family
            {
                LastUpdatedOn = DateTime.Now,
                OwnerId       = GlobalSettings.AppSettings.UserAccount.UserId
            };
        }
        
        public Family FamilyAccount { get; set; }

        private RelayCommand _createFamilyCommand;
        public RelayCommand CreateFamilyCommand
        {
            get
            {
                // The returned task is not awaited, and CreateFamily has no IsBusy guard at its
                // start.
                return _createFamilyCommand ?? (_createFamilyCommand = new RelayCommand(() =>
                {
                    CreateFamily();
                }));
            }
        }

        private async Task CreateFamily()
        {
            FamilyAccount.ValidateEntity();

            // Returns before IsBusy is set, so the form stays usable after a validation failure.
            if (FamilyAccount.HasErrors)
            {
                GlobalServices.NotificationService.DisplayMessage(
                        Locale_Shared.Notification_Entity_Validation_Failed_Message + GetPropertiesWithErrors(),
                        Locale_Shared.Notification_Entity_Validation_Failed_Caption
                    );
                
                return;
            }
            
            IsBusy = true;
            
            try
            {
                Family family;
                
                // An empty FamilyId means the family has not been saved; otherwise the existing
                // family is updated, passing true.
                if (FamilyAccount.FamilyId == Guid.Empty)
                {
                    family = await GlobalServices.RegistrationService.CreateFamily(FamilyAccount);
                }
                else
                {
                    family = await GlobalServices.RegistrationService.UpdateFamily(FamilyAccount, true);
                }
                
                User user = GlobalSettings.AppSettings.UserAccount;
                
                if (user.Families == null)
                    user.Families = new System.Collections.ObjectModel.ObservableCollection<Family>();

                user.Families.Add(family);

                // The mutated user is assigned back so the settings setter runs, then the returned
                // family becomes the selected one used by the child page.
                GlobalSettings.AppSettings.UserAccount = user;
                GlobalSettings.AppSettings.SelectedFamily = family;

                // IsBusy is cleared only after navigation finishes. A failure in the save or in
                // navigation goes to the catch, which shows the exception text and clears IsBusy.
                await _navigationService.NavigateToAsync(GlobalConstants.Pages.Settings.StartUp.CreateChildPage);
                
                IsBusy = false;
            }
            catch (Exception e)
            {
                GlobalServices.NotificationService.DisplayMessage(
                        Locale_CreateFamily.Notify_CreateNewFamilyFailed + e.Message, 
                        Locale_CreateFamily.Notify_CreateNewFamilyFailedCaption);
                
                IsBusy = false;
            }
        }

        /// <summary>
        /// Gets error message from properties that contain errors
        /// </summary>
        private string GetPropertiesWithErrors()
        {
            // Same format as the child form: two blank lines, then only the errors on Name,
            // labelled with the localized family name label.
            var stbErrorMessage = new System.Text.StringBuilder();
            
            stbErrorMessage.AppendLine();
            stbErrorMessage.AppendLine();

            string errorMessage = FamilyAccount.GetPropertyErrorsAsString(nameof(Family.Name), 
                                                                          Locale_MainSettings.FamilyAccount_NameLabel);
            if (errorMessage != null)
            {
                stbErrorMessage.AppendLine(errorMessage);
            }

            return stbErrorMessage.ToString();
        }
    }
}
