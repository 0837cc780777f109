/*
 * Offers two commands that each set the matching view model property on the locator to null and
 * then start navigation to the create-family or join-existing-family page.
 */
using FenraVel.Common.Services;
using FenraVel.Contracts.Services.Navigation;
using FenraVel.ViewModels;
using FenraVel.ViewModels.Base;
using GalaSoft.MvvmLight.Command;

namespace FenraVel.Common.PCL.ViewModels.Settings.StartUp
{
    public class CreateOrJoinFamilyViewModel : BrimebexViewModelBase
    {
		private readonly ViewModelLocator _locator;

        public CreateOrJoinFamilyViewModel(INavigationService navigationService, ViewModelLocator locator) : base(navigationService)
        {
			_locator = locator;
        }

		/// <summary>
		/// A new command is built on every get. NavigateToAsync's task is not awaited, so the
		/// command returns at once.
		/// </summary>
		public RelayCommand CreateFamilyCommand {
			get { return new RelayCommand(() => {
				_locator.CreateFamilyViewModel = null;
				    _navigationService.NavigateToAsync(GlobalConstants.Pages.Settings.StartUp.CreateFamilyPage);
                });
			}
		}

		public RelayCommand JoinFamilyCommand {
			get {
				return new RelayCommand(() => {
						_locator.JoinExistingFamilyViewModel = null;
						    _navigationService.NavigateToAsync(GlobalConstants.Pages.Settings.Sharing.JoinExistingFamilyPage);
					});
			}
		}
    }
}
