/*
 * Moves one item, a reference-data value, from its current reporting group into another group
 * chosen by the user, and then saves the changed settings for the family. PrepData must be called
 * before the page is used: it stores the source settings and group and fills the item and group
 * pickers. MoveToGroupCommand reads those stored fields, changes the group item lists in place,
 * saves through the family settings store and then navigates back.
 */
using FenraVel.Common.PCL.Common.Services.Store.Settings;
using FenraVel.Common.Services;
using FenraVel.Contracts.Services.Navigation;
using FenraVel.Models.Setting.Reporting;
using System.Collections.Generic;
using System.Linq;
using GalaSoft.MvvmLight.Command;
using FenraVel.Common.Helpers;
using FenraVel.Models.Setting;

using FenraVel.ViewModels.Base;

namespace FenraVel.Common.PCL.ViewModels.Settings.Reporting
{
    public class EditReferenceDataReportingGroupViewModel : BrimebexViewModelBase
    {
        private readonly IFamilySettingsStore _familySettingsStore;
        
        private ReferenceDataReportSettings _sourceSettings;
        private ReferenceDataReportingGroup _sourceGroup;
        /// <summary>
        /// Kept only so that it can be handed to AvailableGroups in PrepData.
        /// </summary>
        private List<ReferenceDataReportingGroup> _availableGroupsToMoveTo;

        public EditReferenceDataReportingGroupViewModel(INavigationService navigationService, IFamilySettingsStore familySettingsStore)
            : base(navigationService)
        {
            _familySettingsStore = familySettingsStore;
        }

        private string _instructions;
        public string Instructions
        {
            get { return _instructions; }
            set
            {
                if (Equals(value, _instructions))
                    return;

                _instructions = value;
                RaisePropertyChanged(() => Instructions);
            }
        }

        private string _referenceTypePickerLabel;
        public string ReferenceTypePickerLabel
        {
            get { return _referenceTypePickerLabel; }
            set
            {
                if (Equals(value, _referenceTypePickerLabel))
                    return;

                _referenceTypePickerLabel = value;
                RaisePropertyChanged(() => ReferenceTypePickerLabel);
            }
        }

        private List<string> _availableItems;
        public List<string> AvailableItems
        {
            get { return _availableItems; }
            set
            {
                if (ReferenceEquals(value, _availableItems))
                    return;

                _availableItems = value;
                RaisePropertyChanged(() => AvailableItems);
            }
        }

        private string _selectedItem;
        public string SelectedItem
        {
            get { return _selectedItem; }
            set
            {
                if (Equals(value, _selectedItem))
                    return;

                _selectedItem = value;
                RaisePropertyChanged(() => SelectedItem);
            }
        }

        private List<ReferenceDataReportingGroup> _availableGroups;
        public List<ReferenceDataReportingGroup> AvailableGroups
        {
            get { return _availableGroups; }
            set
            {
                if (ReferenceEquals(value, _availableGroups))
                    return;

                _availableGroups = value;
                RaisePropertyChanged(() => AvailableGroups);
            }
        }

        private ReferenceDataReportingGroup _selectedGroup;
        public ReferenceDataReportingGroup SelectedGroup
        {
            get { return _selectedGroup; }
            set
            {
                if (ReferenceEquals(value, _selectedGroup))
                    return;

                _selectedGroup = value;
                RaisePropertyChanged(() => SelectedGroup);
            }
        }

        public RelayCommand MoveToGroupCommand { get { return new RelayCommand(MoveToGroup); } }
        private void MoveToGroup()
        {
            // remove item from source group
            //   a. get source group
            var originalGroup = _sourceSettings.Groups.FirstOrDefault(g => g == _sourceGroup);
            //   b. get source item from group
            var originalItem = originalGroup?.Items.FirstOrDefault(i => i == SelectedItem);
            //   c. remove
            if (originalItem != null)
                originalGroup.Items.Remove(originalItem);

            // add to new group
            //   a. get destination group
            var newGroup = _sourceSettings.Groups.FirstOrDefault(g => g == SelectedGroup);
            //   b. add item to group
            if (newGroup != null && newGroup.GroupName != Resx.Settings.Reporting.Locale_ReferenceDataReportingGroups.Other_Group)
                newGroup.Items.Add(SelectedItem);

            // save
            var currentSettings = GlobalSettings.AppSettings;
            // _sourceSettings was changed in place above, so saving it stores both the removal and
            // the addition.
            _familySettingsStore.SaveReferenceDataReportSettings(currentSettings, _sourceSettings);

            // navigate and refresh
            _navigationService.GoBack();
            FenraVel.ViewModels.ViewModelLocator.CheckAndPeformInitialSyncingAsync(false, false);
        }

        /// <summary>
        /// Expects sourceGroup to have at least one item and availableGroupsToMoveTo to have at
        /// least one group, because index 0 of each is read without a check. The list page only
        /// opens this page for groups that have items.
        /// </summary>
        public void PrepData(ReferenceDataReportSettings sourceSettings, ReferenceDataReportingGroup sourceGroup, List<ReferenceDataReportingGroup> availableGroupsToMoveTo)
        {
            _sourceSettings = sourceSettings;
            _sourceGroup = sourceGroup;
            _availableGroupsToMoveTo = availableGroupsToMoveTo;

            var referenceDataType = _sourceSettings.ReferenceDataType;
            var referenceDataTypeString = EnumHelpers.ReferenceDataTypeEnumToString(referenceDataType);
            Instructions = string.Format(Resx.Settings.Reporting.Locale_EditReferenceDataReportingGroup.Instructions, referenceDataTypeString);
            ReferenceTypePickerLabel = referenceDataTypeString;

            // Copies the items so that the picker list stays separate from the group collection
            // that MoveToGroup changes.
            AvailableItems = _sourceGroup.Items.ToList();
            SelectedItem = AvailableItems[0];


            AvailableGroups = _availableGroupsToMoveTo;
            // Skips the BreastMilk group as the default destination when it comes first and
            // another group exists. For example, [BreastMilk, Formula, Other] preselects Formula,
            // while [BreastMilk] alone keeps BreastMilk.
            if (AvailableGroups[0].GroupName == Resx.Settings.Reporting.Locale_ReferenceDataReportingGroups.BottleFeeding_Group_BreastMilk &&
                AvailableGroups.Count > 1)
            {
                SelectedGroup = AvailableGroups[1];
            }
            else
                SelectedGroup = AvailableGroups[0];
        }
    }
}
