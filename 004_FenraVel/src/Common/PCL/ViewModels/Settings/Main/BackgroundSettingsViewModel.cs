/*
 * Lists the active children across every family in the user account, tracks which one is selected,
 * and exposes that child's background settings for display. The constructor builds the child list
 * once from GlobalSettings.AppSettings and, when any child exists, selects the app's current child
 * and loads its settings. Replacing an existing selection schedules work on the dispatcher that
 * switches the app's selected family when the new child belongs to another family, then reloads
 * Settings. ShowBackgroundSettings picks the child by id, or builds a stub child, loads its
 * settings, navigates to the background settings page and then broadcasts a message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FenraVel.Common.PCL.ViewModels.Messages;
using FenraVel.Common.Services;
using FenraVel.Contracts.Services.Navigation;
using FenraVel.Models.Setting;
using FenraVel.Models.Setting.Background;
using FenraVel.ViewModels.Base;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;

namespace FenraVel.Common.PCL.ViewModels.Settings.Main
{
    public class BackgroundSettingsViewModel : BrimebexViewModelBase
    {
        public BackgroundSettingsViewModel(INavigationService navigationService) : base(navigationService)
        {
            _appSettings = GlobalSettings.AppSettings;

            ConfigureAvailableChildren();

            // In the design tool, settings are reloaded and given fixed day and night image names
            // so the preview has images to show.
            if (DesignerProperties.IsInDesignTool)
            {
                RefreshSettingsForSelectedChild();
                _settings.DaySettings.RelativeImagePath = "bggiraffelight.png";
                _settings.NightSettings.RelativeImagePath = "bggalaxystarsnightsky.png";
            }
        }

        public List<Child> AvailableChildren
        {
            get { return _availableChildren; }
            set
            {
                // List<T> does not override Equals, so only reassigning the same list instance is
                // skipped.
                if (Equals(value, _availableChildren)) return;
                _availableChildren = value;
                RaisePropertyChanged();
            }
        }

        public Child SelectedChild
        {
            get { return _selectedChild; }
            set
            {
                // This is a reference check: a different Child object with the same ChildId still
                // counts as a change.
                if (ReferenceEquals(value, _selectedChild)) return;
                // Captured before assignment, so the first selection (from null) only sets the
                // field and the dispatched family switch and reload below run only when an earlier
                // selection is being replaced.
                bool existingSelectedChild = _selectedChild != null;
                _selectedChild = value;
                RaisePropertyChanged();

                // The family check inside uses the captured value, while the reload reads
                // SelectedChild at the moment the dispatched work runs.
                if (existingSelectedChild && value != null && value.ChildId != Guid.Empty)
                    GlobalServices.DispatcherService.BeginInvoke(
                        async () =>
                        {
                          if (_appSettings.SelectedFamily?.FamilyId != value.FamilyId)
                            {
                                // family is null when no family in the account has this id, and it
                                // is passed on as is.
                                var family = _appSettings.UserAccount.Families.FirstOrDefault(f => f?.FamilyId == value.FamilyId);

                                await _appSettings.SwitchSelectedChildAndFamily(value, family);
                            }

                            RefreshSettingsForSelectedChild();
                        });
            }
        }

        public bool HasMultipleChildren
        {
            get { return _hasMultipleChildren; }
            set
            {
                if (value == _hasMultipleChildren) return;
                _hasMultipleChildren = value;
                RaisePropertyChanged();
            }
        }

        void ConfigureAvailableChildren()
        {
            // Assigned to the field directly, so no change notification is raised for
            // AvailableChildren. Example: family A with two active and one inactive child plus
            // family B with one active child gives a list of three children in family order, and
            // HasMultipleChildren becomes true.
            _availableChildren =
                _appSettings.UserAccount.Families
                    .Where(f => f?.Children != null)
                    .Where(f => f.Children.Any(c => c.IsInactive == false))
                    .SelectMany(f => f.Children)
                    .Where(c => c.IsInactive == false)
                    .ToList();

            HasMultipleChildren = _availableChildren.Count > 1;

            // With no active child, SelectedChild stays null and Settings is never loaded here.
            if (_availableChildren.Count > 0)
            {
                SelectedChild = _appSettings.SelectedChild;
                RefreshSettingsForSelectedChild();
            }
        }

        public void RefreshSettingsForSelectedChild()
        {
            // Dereferences SelectedChild, so a child must be selected before this is called.
            Settings = _appSettings.GetBackgroundSettingForChild(SelectedChild.ChildId);
        }

        /// <summary>
        /// The setter has no equality check, so reassigning the same object still raises a change
        /// and refreshes bindings.
        /// </summary>
        public BackgroundSettings Settings
        {
            get { return _settings; }
            set
            {
                _settings = value;
                RaisePropertyChanged();
            }
        }

        public RelayCommand<Guid> ShowBackgroundSettingsCommand => new RelayCommand<Guid>(
            async id =>
            {
                await ShowBackgroundSettings(id);
            });

        private async global::System.Threading.Tasks.Task ShowBackgroundSettings(Guid childId)
        {
            // A second call while the first is still awaiting navigation returns at once.
            if (_isShowingBackgroundSettings) return;

            _isShowingBackgroundSettings = true;

            var child = AvailableChildren.FirstOrDefault(c => c.ChildId == childId);

            if (child != null)
                SelectedChild = child;
            else
            {
                // When the id is not among the active children, a Child carrying only that id
                // becomes the selection and HasMultipleChildren is cleared.
                SelectedChild = new Child
                {
                    ChildId = childId
                };

                HasMultipleChildren = false;
            }

            // Reloaded directly because the setter's reload is dispatched to run later, and only
            // when a previous selection existed.
            RefreshSettingsForSelectedChild();

            await _navigationService.NavigateToAsync(GlobalConstants.Pages.Settings.Main.BackgroundSettingsPage);
            // Sent after navigation completes, and the guard is cleared only after that.
            Messenger.Default.Send(new UserViewingBackgroundSettingsMessage());
            _isShowingBackgroundSettings = false;
        }

        private readonly ApplicationSettings _appSettings;
        private List<Child> _availableChildren;
        private Child _selectedChild;
        private bool _hasMultipleChildren;
        private bool _isShowingBackgroundSettings;
        private BackgroundSettings _settings;
    }
}
