/*
 * Works out which migration case applies when unassigned pumping data is moved into a family, and
 * then runs the move through the update manager. The constructor calls PrepData at once, which
 * reads the global settings to fill UserType and either a single SelectedFamily or a sorted
 * AvailableFamilies list. PerformMigration then calls MigrateUnassignedPumpingToFamily with the
 * selected family's id. When the page is shown, it also handles a missing selection, sets the busy
 * flag, navigates back and may offer the sharing settings page afterwards.
 */
using FenraVel.Common.PCL.Contracts.Services.UpdateManager;
using FenraVel.Common.PCL.ViewModels.Base;
using FenraVel.Common.Services;
using FenraVel.Contracts.Services.Navigation;
using FenraVel.Resx.Settings.Migration;
using FenraVel.ViewModels.Base;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using GalaSoft.MvvmLight.Command;
using FenraVel.Common.Helpers;
using FenraVel.Models.Setting;

namespace FenraVel.Common.PCL.ViewModels.Settings.Migration
{
    public class MigrateUnassignedPumpingToFamilyViewModel : BrimebexViewModelBase
    {
        private readonly IUpdateManager _updateManager;
        /// <summary>
        /// Plain auto-property, so changing it raises no PropertyChanged notification.
        /// </summary>
        public bool IsVisible { get; set; }

        public MigrateUnassignedPumpingToFamilyViewModel(INavigationService navigationService, IUpdateManager updateManager)
            : base(navigationService)
        {
            _updateManager = updateManager;
            // State is built here, in the constructor, from GlobalSettings, so later changes to
            // the account's families are not picked up by this instance.
            PrepData();
        }

        private void PrepData()
        {
            IsBusy = true;

            var settings = GlobalSettings.AppSettings;
            var userId = settings.UserAccount.UserId;

            // A family counts only if it has at least one non-null child whose IsInactive is
            // false; families with no children or only inactive ones drop out.
            var availableFamiliesWithChildren = settings.UserAccount.Families.Where(f => f.Children != null && f.Children.Any(c => c != null && c.IsInactive == false)).ToList();

            var userOwnsAnyFamily = availableFamiliesWithChildren.Any(f => f.OwnerId == userId);
            var userIsOnlyMemberOfFamiliesAndNotOwner = settings.MemberOfFamilies.Where(f => f.OwnerId != userId);

            // Treats a null share list the same as an empty one.
            var hasActiveShares = settings.ShareSettings.AllSharesFromMyFamily != null && settings.ShareSettings.AllSharesFromMyFamily.Any();

            // user has 1 family - possibly more than 1 child
            if (availableFamiliesWithChildren.Count == 1)
            {
                SelectedFamily = availableFamiliesWithChildren.FirstOrDefault();

                if (userOwnsAnyFamily)
                {
                    if (hasActiveShares)
                        UserType = UserTypeEnum.OwnerOfFamilyWithShares;
                    else
                        UserType = UserTypeEnum.OwnerOfFamilyWithNoShares;

                }
                else
                {
                    UserType = UserTypeEnum.MemberOfFamilyOnly;
                }
            }
            // user has more than 1 family
            else
            {
                // OrderByDescending on a bool puts true first, so families owned by the user come
                // before the rest, and each part is sorted by name. For example, B (owned), A (not
                // owned) and C (owned) give B, C, A. A count of zero also reaches this branch,
                // leaving an empty list with HasMultipleFamilies true.
                AvailableFamilies = availableFamiliesWithChildren.OrderByDescending(f => f.OwnerId == userId).ThenBy(f => f.Name).Select(f => new SelectableItem<global::FenraVel.Models.Setting.Family>(f)).ToObservableCollection();

                HasMultipleFamilies = true;

                if (userOwnsAnyFamily)
                {
                    UserType = UserTypeEnum.OwnerOfFamilyWithSharesAndMultipleFamilies;

                }
                else
                {
                    UserType = UserTypeEnum.MemberOfFamiliesOnly;
                }
            }

            IsBusy = false;
        }

        private UserTypeEnum _userType;
        public UserTypeEnum UserType
        {
            get { return _userType; }
            set
            {
                if (value == _userType)
                    return;

                _userType = value;
                RaisePropertyChanged(() => UserType);
            }
        }

        private bool _hasMultipleFamilies;
        public bool HasMultipleFamilies
        {
            get { return _hasMultipleFamilies; }
            set
            {
                if (value == _hasMultipleFamilies)
                    return;

                _hasMultipleFamilies = value;
                RaisePropertyChanged(() => HasMultipleFamilies);
            }
        }

        private ObservableCollection<SelectableItem<global::FenraVel.Models.Setting.Family>> _availableFamilies;
        public ObservableCollection<SelectableItem<global::FenraVel.Models.Setting.Family>> AvailableFamilies
        {
            get { return _availableFamilies; }
            set
            {
                if (ReferenceEquals(value, _availableFamilies))
                    return;

                _availableFamilies = value;
                RaisePropertyChanged(() => AvailableFamilies);
            }
        }
        private global::FenraVel.Models.Setting.Family _selectedFamily;
        public global::FenraVel.Models.Setting.Family SelectedFamily
        {
            get { return _selectedFamily; }
            set
            {
                if (ReferenceEquals(value, _selectedFamily))
                    return;

                _selectedFamily = value;
                RaisePropertyChanged(() => SelectedFamily);
            }
        }
        
        /// <summary>
        /// A new RelayCommand is built on every read of the property; it always runs the
        /// page-displayed path.
        /// </summary>
        public RelayCommand PerformMigrationCommand { get { return new RelayCommand(async () => await PerformMigration(true)); } }
        /// <summary>
        /// With pageIsDisplayed false, the migration runs directly, without the busy flag, prompts
        /// or navigation, and any exception goes to the caller.
        /// </summary>
        public async Task PerformMigration(bool pageIsDisplayed)
        {
			if (pageIsDisplayed == false)
            {
                await _updateManager.MigrateUnassignedPumpingToFamily(SelectedFamily.FamilyId);
                return;
            }
            else if (SelectedFamily == null)
            {
                await GlobalServices.NotificationService.DisplayMessageWithPromptAsync(Locale_MigrateUnassignedPumpingToFamily.Notification_NoFamilySelected_Caption, Locale_MigrateUnassignedPumpingToFamily.Notification_NoFamilySelected_Message, new string[] { FenraVel.Resx.Shared.Locale_Shared.OkButtonLabel });
                return;
            }

            

            // IsBusy is reset even if the migration throws.
            IsBusy = true;
            try
            {
                await _updateManager.MigrateUnassignedPumpingToFamily(SelectedFamily.FamilyId);
            }
            catch (Exception)
            {
                // A failed migration is swallowed here and the method returns before GoBack, so
                // the user stays on the page; the finally block still runs first.
                return;
            }
            finally
            {
                IsBusy = false;
            }
            await _navigationService.GoBack();

            // This check runs only after a successful migration and navigation back, and it looks
            // at ActiveShares, not the AllSharesFromMyFamily list used in PrepData.
            if (GlobalSettings.AppSettings.ShareSettings.ActiveShares != null && GlobalSettings.AppSettings.ShareSettings.ActiveShares.Any())
            {
                var result = await GlobalServices.NotificationService.DisplayMessageWithPromptAsync(Locale_MigrateUnassignedPumpingToFamily.Prompt_EditSharingSettings_Caption, Locale_MigrateUnassignedPumpingToFamily.Prompt_EditSharingSettings_Message, new string[] { Locale_MigrateUnassignedPumpingToFamily.Prompt_EditSharingSettings_No, Locale_MigrateUnassignedPumpingToFamily.Prompt_EditSharingSettings_Yes });
                // The prompt returns the label of the tapped button, so the result is compared
                // with the localized Yes text.
                if (result == Locale_MigrateUnassignedPumpingToFamily.Prompt_EditSharingSettings_Yes)
                {
                    await _navigationService.NavigateToAsync(GlobalConstants.Pages.Settings.Sharing.ManageSharingPage);
                }
            }
        }
    }
}
