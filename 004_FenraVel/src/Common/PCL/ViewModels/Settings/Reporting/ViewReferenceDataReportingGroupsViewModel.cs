/*
 * Lists a family's reporting groups for one reference-data type, together with a generated Other
 * group, and opens the edit page for a chosen group. Selection changes cascade: setting
 * SelectedActivity refreshes the reference types, and a change of SelectedReferenceType reloads
 * the groups on a background task. The reload takes the stored groups without the stored Other
 * group. It then builds a new Other group from the bottle contents logged for every child of the
 * family that are not in any group. The settings loaded last are kept in
 * _settingsForSelectedReferenceType and passed to the edit page together with the other groups as
 * move targets.
 */
using Funq;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using FenraVel.Common.Helpers;
using FenraVel.Common.PCL.Common.Services.Store.Settings;
using FenraVel.Common.Services;
using FenraVel.Contracts.Services;
using FenraVel.Contracts.Services.Navigation;
using FenraVel.Contracts.Services.Stores.Activity;
using FenraVel.Contracts.Services.Stores.ApplicationSettings;
using FenraVel.Models.DailyActivity;
using FenraVel.Models.Enums.Reporting;
using FenraVel.Models.Setting.DataStore;
using FenraVel.Models.Setting.Reporting;
using FenraVel.Resx.Settings.Reporting;
using FenraVel.ViewModels;
using FenraVel.ViewModels.Base;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;
using FenraVel.Models.Setting;

namespace FenraVel.Common.PCL.ViewModels.Settings.Reporting
{
    public class ViewReferenceDataReportingGroupsViewModel : BrimebexViewModelBase
    {
        private readonly ViewModelLocator _viewModelLocator;
        private readonly IContainerLocator _locator;
        private readonly global::FenraVel.Models.Setting.Family _family;
        private readonly IFamilySettingsStore _familySettingsStore;

        /// <summary>
        /// Set by RefreshReferenceGroups on a background thread and read by EditReportingGroup, so
        /// the edit page gets the settings from the most recent finished load.
        /// </summary>
        private ReferenceDataReportSettings _settingsForSelectedReferenceType;

        public ViewReferenceDataReportingGroupsViewModel(INavigationService navigationService, ViewModelLocator viewModelLocator, IContainerLocator locator, global::FenraVel.Models.Setting.Family family)
            : base(navigationService)
        {
            _viewModelLocator = viewModelLocator;
            _locator = locator;
            _family = family;
            // The store is resolved before ConfigureDefaultSettings, because the selection cascade
            // started there can reach RefreshReferenceGroups, which uses it.
            _familySettingsStore = locator.Container.Resolve<IFamilySettingsStore>();

            ConfigureDefaultSettings();

            var ownerOwnerOfFamily = GlobalSettings.AppSettings.OwnerOfFamily;
            if (ownerOwnerOfFamily != null)
            {
                // When there is no OwnerOfFamily in the settings, IsOwnerOfFamily keeps its
                // default of false, and editing is then refused.
                IsOwnerOfFamily = (_family.FamilyId == ownerOwnerOfFamily.FamilyId);
            }
        }

        private void ConfigureDefaultSettings()
        {
            // Going through the setter starts the cascade to reference types and groups, as long
            // as the value differs from the field's default.
            SelectedActivity = AvailableActivities[0];
        }

        private List<ValidMenuItems> _availableActivities;
        public List<ValidMenuItems> AvailableActivities
        {
            get
            {
                // Lazily built list with a single entry, so index 0 in ConfigureDefaultSettings
                // always exists.
                return _availableActivities ??
                       (_availableActivities = new List<ValidMenuItems>()
                       {
                            ValidMenuItems.BottleFeeding 
                       });
            }
        }

        private ValidMenuItems _selectedActivity;
        public ValidMenuItems SelectedActivity
        {
            get { return _selectedActivity; }
            set
            {
                if (Equals(value, _selectedActivity))
                    return;

                _selectedActivity = value;
                RaisePropertyChanged(() => SelectedActivity);

                RefreshReferenceTypes();
            }
        }

        private RangeObservableCollection<ReferenceDataTypeEnum> _availableReferenceTypes;
        public RangeObservableCollection<ReferenceDataTypeEnum> AvailableReferenceTypes
        {
            get { return _availableReferenceTypes ?? (_availableReferenceTypes = new RangeObservableCollection<ReferenceDataTypeEnum>()); }
            set
            {
                if (ReferenceEquals(value, _availableReferenceTypes))
                    return;

                _availableReferenceTypes = value;
                RaisePropertyChanged(() => AvailableReferenceTypes);
            }
        }

        private ReferenceDataTypeEnum _selectedReferenceType;
        public ReferenceDataTypeEnum SelectedReferenceType
        {
            get { return _selectedReferenceType; }
            set
            {
                if (Equals(value, _selectedReferenceType))
                    return;

                _selectedReferenceType = value;
                RaisePropertyChanged(() => SelectedReferenceType);

                RefreshReferenceGroups();
            }
        }

        private RangeObservableCollection<ReferenceDataReportingGroup> _groups;
        public RangeObservableCollection<ReferenceDataReportingGroup> Groups
        {
            get { return _groups ?? (_groups = new RangeObservableCollection<ReferenceDataReportingGroup>()); }
            set
            {
                if (ReferenceEquals(value, _groups))
                    return;

                _groups = value;
                RaisePropertyChanged(() => Groups);
            }
        }

        private bool _isOwnerOfFamily;
        public bool IsOwnerOfFamily
        {
            get { return _isOwnerOfFamily; }
            set
            {
                if (Equals(value, _isOwnerOfFamily))
                    return;

                _isOwnerOfFamily = value;
                RaisePropertyChanged(() => IsOwnerOfFamily);
            }
        }

        private void RefreshReferenceTypes()
        {
            var referenceTypes = new List<ReferenceDataTypeEnum>()
            {
                ReferenceDataTypeEnum.BottleContents
            };
            // Replaces the contents of the existing collection instead of assigning a new one, so
            // bindings to AvailableReferenceTypes keep the same instance.
            AvailableReferenceTypes.ClearWithAddRange(referenceTypes);

            // The selection is reset only when it is not in the new list. If it already matches,
            // the setter is not hit and RefreshReferenceGroups is not called from here.
            if (AvailableReferenceTypes.All(t => t != SelectedReferenceType))
                SelectedReferenceType = AvailableReferenceTypes[0];
        }

        public void RefreshReferenceGroups()
        {
            IsBusy = true;
            // The task is not awaited: the method returns at once with IsBusy true, and the
            // dispatcher callback clears it when the load finishes.
            Task.Run(async () =>
            {
                var currentSettings = GlobalSettings.AppSettings;

                var settings = await _familySettingsStore.GetReferenceDataReportSettingsForType(currentSettings, SelectedReferenceType).ConfigureAwait(false);
                _settingsForSelectedReferenceType = settings;

                // Stored groups named Other are dropped here so that a generated Other group can
                // take their place at the end of the list.
                var groups = _settingsForSelectedReferenceType.Groups.Where(g => g.GroupName != Resx.Settings.Reporting.Locale_ReferenceDataReportingGroups.Other_Group).ToList();

                var otherGroup = GenerateOtherGroup(groups);
                groups.Add(otherGroup);

                // Groups is changed on the UI dispatcher. A new collection is assigned, so the
                // setter's reference check passes and PropertyChanged is raised.
                GlobalServices.DispatcherService.BeginInvoke(() =>
                {
                    var groupCollection = new RangeObservableCollection<ReferenceDataReportingGroup>();
                    groupCollection.ClearWithAddRange(groups);
                    Groups = groupCollection;
                    IsBusy = false;
                });
            });
        }

        private ReferenceDataReportingGroup GenerateOtherGroup(ICollection<ReferenceDataReportingGroup> groups)
        {
            // The caller leaves a stored Other group out of the list, so its old items do not
            // count in itemsInGroups.
            var otherGroup = groups.FirstOrDefault(g => g.GroupName == Resx.Settings.Reporting.Locale_ReferenceDataReportingGroups.Other_Group);
            // The only caller has already filtered out groups with this name, so a new Other group
            // is created on that path.
            if (otherGroup == null)
            {
                otherGroup = new ReferenceDataReportingGroup()
                {
                    GroupName = Resx.Settings.Reporting.Locale_ReferenceDataReportingGroups.Other_Group
                };
            }

            var existingItems = new List<string>();
            foreach (var child in _family.Children)
            {
                var storeSettings = CreateStoreSettingsForChild(child);
                var bottleFeedingStore = _locator.Container.Resolve<IChildActivityStore<BottleFeeding>, ChildActivityStoreSettings>(storeSettings);
                // ToEnumerable blocks while it reads the activity stream, which is acceptable here
                // because this runs inside Task.Run.
                var bottleFeeding = bottleFeedingStore.LoadAllActivities().ToEnumerable();
                // Takes the non-blank contents of every bottle-feeding content item for this
                // child, with duplicates within the child removed. Duplicates across children are
                // removed by the Distinct below.
                var contentsList = bottleFeeding.SelectMany(a => a.ContentItems)
                    .Where(a => !string.IsNullOrWhiteSpace(a.Contents))
                    .Select(a => a.Contents)
                    .Distinct();

                existingItems.AddRange(contentsList);
            }

            var itemsInGroups = groups.SelectMany(g => g.Items).ToList();
            // Keeps logged contents that appear in no group, using case-sensitive string
            // comparison. For example, child one logs Formula and Milk, child two logs Milk and
            // Juice, and a group holds Milk, so Other becomes Formula and Juice; a logged "milk"
            // would stay in Other.
            var new_otherGroupItems = existingItems.Distinct().Where(existingItem => itemsInGroups.All(inGroupItem => existingItem != inGroupItem));

            otherGroup.Items = new ObservableCollection<string>(new_otherGroupItems);

            return otherGroup;
        }

        private ChildActivityStoreSettings CreateStoreSettingsForChild(global::FenraVel.Models.Setting.Child child)
        {
            var storeSettings = new ChildActivityStoreSettings(child.ChildId, child.FamilyId);
            return storeSettings;
        }


        /// <summary>
        /// The command parameter is cast with as, so anything that is not a
        /// ReferenceDataReportingGroup arrives as null and is ignored by the empty check.
        /// </summary>
        public RelayCommand<object> EditReportingGroupCommand { get { return new RelayCommand<object>(g => EditReportingGroup(g as ReferenceDataReportingGroup)); } }
        private void EditReportingGroup(ReferenceDataReportingGroup groupToEdit)
        {
            if (!IsOwnerOfFamily)
            {
                GlobalServices.NotificationService.DisplayMessage(Locale_ViewReferenceDataReportingGroups.Notification_NotOwner_Message, Locale_ViewReferenceDataReportingGroups.Notification_NotOwner_Caption);
                return;
            }

            // Groups with no items are not opened, which satisfies the edit page's need for at
            // least one item to preselect.
            if (groupToEdit?.Items == null || groupToEdit.Items.Count == 0)
                return;

            // The locator property is set to null before it is read again, so PrepData is called
            // on the instance the locator returns after that reset.
            _viewModelLocator.EditReferenceDataReportingGroupViewModel = null;
            // The move targets are all listed groups except the one being edited, including the
            // generated Other group.
            _viewModelLocator.EditReferenceDataReportingGroupViewModel.PrepData(_settingsForSelectedReferenceType, groupToEdit,
                Groups.Where(g => (g != groupToEdit)).ToList());

            _navigationService.NavigateToAsync(GlobalConstants.Pages.Settings.Reporting.EditReferenceDataReportingGroupPage);
        }

    }
}
