/*
 * Manages doctor reference items keyed by the Name selector passed to the base, unlike the
 * string-based screens beside it. Before a save, IsValidBeforeSaving rejects a name already used
 * by another doctor and shows a notification. LoadDefaultData extends the base load by saving one
 * default doctor for the selected family and adding it to AllItems.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FenraVel.Common.Services;
using FenraVel.Contracts.Services.Navigation;
using FenraVel.Models.DailyActivity;
using FenraVel.Models.ReferenceData.String;
using FenraVel.Resx.Shared.ReferenceData;
using FenraVel.ViewModels.ReferenceData.Base;
using FenraVel.Models.ReferenceData.Complex;
using GalaSoft.MvvmLight.Command;
using FenraVel.Models.Enums;
using FenraVel.Contracts.Services.Stores.ReferenceData;

namespace FenraVel.ViewModels.ReferenceData.Health
{
    public class DoctorViewModel_NotCompleted : ReferenceDataViewModel<Doctor_NotCompleted>
    {
        public DoctorViewModel_NotCompleted(INavigationService navigationService, IReferenceDataStore<Doctor_NotCompleted> referenceDataStore)
            : base(navigationService, referenceDataStore, c => c.Name)
        {
            SelectManyInstructions = Locale_ReferenceData.Doctor_Select_Many;
            AddNewInsructions = Locale_ReferenceData.Doctor_Add_New;
            EditInstructions = Locale_ReferenceData.Doctor_Edit;
        }

        internal override bool IsValidBeforeSaving(Doctor_NotCompleted itemToCheck)
        {
            // Names match after trimming and ignoring case, so " Smith" and "smith " clash; the Id
            // test skips the item itself, so re-saving an edited doctor under its own name passes.
            // Both names must be non-null, since Trim is called on each.
            var existingItem = (from i in AllItems
                                where i.Name.Trim().Equals(itemToCheck.Name.Trim(), StringComparison.OrdinalIgnoreCase)
                                && i.Id != itemToCheck.Id
                                select i).FirstOrDefault();

            if (existingItem != null)
            {
                GlobalServices.NotificationService.DisplayMessage(Locale_ReferenceData.Notify_CannotSave_Message + Environment.NewLine +
                    Locale_ReferenceData.Item_Prefix_Label + " " + itemToCheck.Name, Locale_ReferenceData.Notify_CannotSave_Caption);
                return false;
            }

            return true;
        }

        #region Data Methods

        public override void LoadDefaultData()
        {
            base.LoadDefaultData();

            Guid familyId = GlobalSettings.AppSettings.SelectedFamily.FamilyId;
            var defaultDoctorNames = new List<string>
            {
                "DefaultItem"
            };

            foreach (var item in defaultDoctorNames)
            {
                var doctor = new Doctor_NotCompleted
                {
                    Name = item,

                    FamilyId = familyId,
                };
                
                // Each doctor is written to the store before it is added to AllItems, and carries
                // the selected family's id read once above the loop.
                _referenceDataStore.SaveItem(doctor);
                AllItems.Add(doctor);
            }
        }

        #endregion
    }
}
