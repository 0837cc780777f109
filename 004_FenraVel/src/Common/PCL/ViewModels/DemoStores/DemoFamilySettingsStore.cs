using FenraVel.Common.PCL.Common.Services.Store.Settings;
using FenraVel.Common.PCL.Contracts.Services.Serializer;
using FenraVel.Common.PCL.Contracts.Services.Stores;
using FenraVel.Models.Enums.Reporting;
using FenraVel.Models.Enums.Setting;
using FenraVel.Models.Setting;
using FenraVel.Models.Setting.Reporting;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;

namespace FenraVel.Common.PCL.ViewModels.DemoStores
{
    public class DemoFamilySettingsStore : DemoEntityStore<FamilySettings>, IFamilySettingsStore
    {
        #region Fields
        private readonly ISerializer _serializer;
        /// <summary>
        /// Starts as a fresh FamilyReportCalcSettings and is replaced by each SaveCalcSettings
        /// call, whatever family id it is given.
        /// </summary>
        private FamilyReportCalcSettings _familyReportCalcSettings;
        #endregion

        #region Life Cycle
        public DemoFamilySettingsStore(ISerializer serializer)
        {
            this._serializer = serializer;
            this._familyReportCalcSettings = new FamilyReportCalcSettings();
        }
        #endregion

        #region Methods
        /// <summary>
        /// The familyId is not used, so every family receives the value last stored in the field.
        /// </summary>
        public Task<FamilyReportCalcSettings> GetCalcSettings(Guid familyId)
        {
            return Task.FromResult(this._familyReportCalcSettings);
        }

        public Task<FamilyReportCalcSettings> GetCalcSettingsForCurrentFamily()
        {
            // Any id gives the same result here, so the default Guid is passed.
            return this.GetCalcSettings(default(Guid));
        }

        public Task SaveCalcSettings(Guid familyId, FamilyReportCalcSettings settingToSave)
        {
            // The object is stored as given, and Task.FromResult(true) gives an already completed
            // task.
            this._familyReportCalcSettings = settingToSave;

            return Task.FromResult(true);
        }

        public async Task<ReferenceDataReportSettings> GetReferenceDataReportSettingsForType(ApplicationSettings appSettings
            , ReferenceDataTypeEnum referenceDataType)
        {
            // The inner await yields the family's records as an observable sequence.
            // FirstOrDefaultAsync then takes the first Reporting record, or null when there is
            // none.
            var familySettings = await (await this.LoadAsync(s => s.FamilyId == appSettings.SelectedFamily.FamilyId)
                .ConfigureAwait(false)).FirstOrDefaultAsync(s => s.SettingType == FamilySettingTypeEnum.Reporting);

            // This yields null when no record was found or the payload cannot be deserialized,
            // because DeserializeSettings catches the resulting exception.
            var familyReportSettings = this.DeserializeSettings<FamilyReportSettings>(familySettings);

            var referenceDataReportSettings = familyReportSettings?.ReferenceDataReportSettings?
                .FirstOrDefault(i => i.ReferenceDataType == referenceDataType);

            // When the record, its list or a matching type is missing, a default for the requested
            // type is generated instead.
            return referenceDataReportSettings ?? FamilySettingsStore.GenerateDefaultReferenceDataReportSettings(referenceDataType);
        }

        public async Task SaveReferenceDataReportSettings(ApplicationSettings appSettings, ReferenceDataReportSettings reportSettingsToSave)
        {
            var selectedFamily = appSettings.SelectedFamily;
            var ownerOfFamily = appSettings.OwnerOfFamily;

            //Only family owners are allowed to edit their family settings - this indicates a bug in the UX
            if (selectedFamily == null || ownerOfFamily == null || selectedFamily.FamilyId != ownerOfFamily.FamilyId)
            {
                return;
            }

            var familySettings = await (await this.LoadAsync(s => s.FamilyId == selectedFamily.FamilyId)
                .ConfigureAwait(false)).FirstOrDefaultAsync(s => s.SettingType == FamilySettingTypeEnum.Reporting);

            if (familySettings == null)
            {
                // A family with no Reporting record yet gets a new one, stamped with the local
                // time.
                familySettings = new FamilySettings()
                {
                    FamilyId = selectedFamily.FamilyId,
                    CreatedOn = DateTime.Now,
                    SettingType = FamilySettingTypeEnum.Reporting
                };
            }

            FamilyReportSettings familyReportSettings = null;

            // A payload that fails to deserialize also ends up as an empty FamilyReportSettings
            // below.
            if (familySettings.Settings != null)
            {
                familyReportSettings = this.DeserializeSettings<FamilyReportSettings>(familySettings);
            }

            if (familyReportSettings == null)
            {
                familyReportSettings = new FamilyReportSettings();
            }

            var currentReferenceDataReportSettings = familyReportSettings.ReferenceDataReportSettings;

            if (currentReferenceDataReportSettings == null)
            {
                currentReferenceDataReportSettings = new System.Collections.ObjectModel.ObservableCollection<ReferenceDataReportSettings>();
                familyReportSettings.ReferenceDataReportSettings = currentReferenceDataReportSettings;
            }

            // The first entry of the same type is removed so the new settings take its place
            // rather than sitting beside it.
            var setting = currentReferenceDataReportSettings.FirstOrDefault(s => s.ReferenceDataType == reportSettingsToSave.ReferenceDataType);

            if (setting != null)
            {
                currentReferenceDataReportSettings.Remove(setting);
            }

            //Ensure the 'Other Group' is not serailized - it does not need to be
            var otherGroup = reportSettingsToSave.Groups
                .FirstOrDefault(g => g.GroupName == Resx.Settings.Reporting.Locale_ReferenceDataReportingGroups.Other_Group);
            
            // This changes the caller's own Groups collection, and only the first group with that
            // name is removed.
            if (otherGroup != null) reportSettingsToSave.Groups.Remove(otherGroup);

            currentReferenceDataReportSettings.Add(reportSettingsToSave);
            // Serializing after the Add puts the new entry into the stored payload.
            familySettings.Settings = this._serializer.Serialize(familyReportSettings);

            await this.SaveAsync(familySettings).ConfigureAwait(false);
        }
        #endregion

        #region Utils
        /// <summary>
        /// Any exception, including one from a null settings argument, is swallowed and yields
        /// null.
        /// </summary>
        private T DeserializeSettings<T>(FamilySettings settings) where T : class
        {
            T returnValue = null;

            try
            {
                returnValue = this._serializer.Deserialize<T>(settings.Settings);
            }
            catch (Exception) { }

            return returnValue;
        }
        #endregion
    }

}
