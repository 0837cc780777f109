/*
 * Reads and writes per-family settings records, each keyed by a family id and a setting type,
 * whose Settings property holds a serialized payload. Reads go through the base store's LoadAsync
 * filtered by family, take the first record of the wanted type and deserialize it. When nothing
 * usable is found, a fresh default object is returned instead of null. Writes load or create the
 * matching record, reserialize the whole payload and hand it to SaveAsync. Both save paths first
 * require the application settings to name the caller as owner of the family, and throw
 * UnauthorizedAccessException otherwise.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;
using FenraVel.Common.PCL.Contracts.Services.FileStore;
using FenraVel.Common.PCL.Contracts.Services.Serializer;
using static FenraVel.Common.Services.GlobalSettings;
using FenraVel.Models.Setting;
using FenraVel.Models.Enums.Setting;
using FenraVel.Models.Enums.Reporting;
using FenraVel.Models.Setting.Reporting;
using FenraVel.Resx.Settings.Reporting;

namespace FenraVel.Common.PCL.Common.Services.Store.Settings
{
    public class FamilySettingsStore: GlobalEntityStore<FamilySettings>, IFamilySettingsStore
    {
        /// <summary>
        /// Turns settings objects into the Settings payload and back, and is shared by every read
        /// and write path.
        /// </summary>
        private readonly ISerializer _serializer;

        public FamilySettingsStore(IFileStore fileStore, ISerializer serializer): base(fileStore)
        {
            _serializer = serializer;
        }

        /// <summary>
        /// Returns a new FamilyReportCalcSettings when there is no Calc record, its payload is
        /// null, or it fails to deserialize, so callers never get null.
        /// </summary>
        public async Task<FamilyReportCalcSettings> GetCalcSettings(Guid familyId)
        {
            var settings = await GetSettings(familyId, FamilySettingTypeEnum.Calc);

            if (settings?.Settings != null)
            {
                var calcSetting = DeserializeSettings<FamilyReportCalcSettings>(settings);
                if (calcSetting != null)
                {
                    return calcSetting;
                }
            }

            return new FamilyReportCalcSettings();
        }

        public Task<FamilyReportCalcSettings> GetCalcSettingsForCurrentFamily()
        {
            // AppSettings comes from the static GlobalSettings import. Because this method is not
            // async, a null SelectedFamily throws here at call time rather than inside the
            // returned task.
            var selectedFamily = AppSettings.SelectedFamily;
            return GetCalcSettings(selectedFamily.FamilyId);
        }

        public Task SaveCalcSettings(Guid familyId, FamilyReportCalcSettings settingToSave)
        {
            var appSettings = AppSettings;
            // Ownership is checked against the familyId argument, not the selected family, so calc
            // settings can be saved for the owned family even while another family is selected.
            if (appSettings.OwnerOfFamily == null || appSettings.OwnerOfFamily.FamilyId != familyId)
            {
                throw new UnauthorizedAccessException("Not owner of family. Unable to save Calc settings.");
            }

            return SaveSetting(familyId, FamilySettingTypeEnum.Calc, settingToSave);
        }

        public async Task<ReferenceDataReportSettings> GetReferenceDataReportSettingsForType(ApplicationSettings appSettings, ReferenceDataTypeEnum referenceDataType)
        {
            // Any exception from loading, deserializing or building the default lands in the empty
            // catch and falls through to the second default call.
            try
            {
                var familiesSettings = await this.LoadAsync(s => s.FamilyId == appSettings.SelectedFamily.FamilyId).ConfigureAwait(false);
                var settings = await familiesSettings.Where(s => s.SettingType == FamilySettingTypeEnum.Reporting).FirstOrDefaultAsync();
                if (settings != null)
                {
                    // A payload that fails to deserialize yields null here and is treated like a
                    // missing entry.
                    var reportSettings = DeserializeSettings<FamilyReportSettings>(settings);

                    var referenceDataReportSettings = reportSettings?.ReferenceDataReportSettings?
                        .FirstOrDefault(i => i.ReferenceDataType == referenceDataType);

                    if (referenceDataReportSettings != null)
                    {
                        return referenceDataReportSettings;
                    }
                }

                // For any type other than BottleContents this throws ArgumentOutOfRangeException,
                // which the catch swallows; the call after the catch then throws the same
                // exception again, so it still reaches the caller.
                return GenerateDefaultReferenceDataReportSettings(referenceDataType);
            }
            catch (Exception)
            {                
            }

            return GenerateDefaultReferenceDataReportSettings(referenceDataType);
        }

        public async Task SaveReferenceDataReportSettings(ApplicationSettings appSettings, ReferenceDataReportSettings reportSettingsToSave)
        {
            var selectedFamily = appSettings.SelectedFamily;

            // Saving is allowed only when the selected family's id equals the owner's FamilyId.
            // With no selected family or no owner, saving always throws.
            if (selectedFamily == null || appSettings.OwnerOfFamily == null || selectedFamily.FamilyId != appSettings.OwnerOfFamily.FamilyId)
            {
                throw new UnauthorizedAccessException("Not owner of family. Unable to save Reference Report settings.");
            }

            var familiesSettings = await this.LoadAsync(s => s.FamilyId == selectedFamily.FamilyId).ConfigureAwait(false);
            var settings = await familiesSettings.Where(s => s.SettingType == FamilySettingTypeEnum.Reporting).FirstOrDefaultAsync();

            // With no Reporting record yet, a new one is built and later saved, with CreatedOn
            // taken from local time.
            if (settings == null)
            {
                settings = new FamilySettings
                {
                    FamilyId = selectedFamily.FamilyId,
                    CreatedOn = DateTime.Now,
                    SettingType = FamilySettingTypeEnum.Reporting
                };
            }

            FamilyReportSettings reportSettings = null;
            if (settings.Settings != null)
            {
                reportSettings = DeserializeSettings<FamilyReportSettings>(settings);
            }

            if (reportSettings == null)
            {
                reportSettings = new FamilyReportSettings();
            }

            // The whole FamilyReportSettings is kept, so entries for other reference-data types
            // survive the save and only the entry for the saved type is replaced.
            var referenceDataReportSettings = reportSettings.ReferenceDataReportSettings;
            if (referenceDataReportSettings == null)
            {
                referenceDataReportSettings = new ObservableCollection<ReferenceDataReportSettings>();
                reportSettings.ReferenceDataReportSettings = referenceDataReportSettings;
            }

            // Removing the old entry before adding keeps one entry per type, provided the stored
            // list held no duplicates. For example, saving BottleContents over [BottleContents]
            // leaves a single BottleContents entry, the new one, at the end.
            var verifyExistingReportSettings = referenceDataReportSettings.FirstOrDefault(x => x.ReferenceDataType == reportSettingsToSave.ReferenceDataType);

            if (verifyExistingReportSettings != null)
            {
                referenceDataReportSettings.Remove(verifyExistingReportSettings);
            }

            // The group named Other is stripped from the caller's own object before storing, so it
            // is never persisted. Groups must not be null, or this line throws.
            var verifyOtherGroup = reportSettingsToSave.Groups.FirstOrDefault(g => g.GroupName == Locale_ReferenceDataReportingGroups.Other_Group);

            if (verifyOtherGroup != null)
            {
                reportSettingsToSave.Groups.Remove(verifyOtherGroup);
            }

            referenceDataReportSettings.Add(reportSettingsToSave);
            // Serializing reportSettings rather than reportSettingsToSave writes the full
            // collection back into the record.
            settings.Settings = _serializer.Serialize(reportSettings);

            await SaveAsync(settings).ConfigureAwait(false);
        }

        /// <summary>
        /// Only BottleContents has a default: a breast-milk group and a formula group, each holding
        /// one localized item name. Every other type throws ArgumentOutOfRangeException.
        /// </summary>
        public static ReferenceDataReportSettings GenerateDefaultReferenceDataReportSettings(ReferenceDataTypeEnum referenceDataType)
        {
            if (referenceDataType == ReferenceDataTypeEnum.BottleContents)
            {
                return new ReferenceDataReportSettings
                {
                    ReferenceDataType = referenceDataType,
                    Groups = new ObservableCollection<ReferenceDataReportingGroup>
                    {
                        new ReferenceDataReportingGroup
                        {
                            GroupName = Locale_ReferenceDataReportingGroups.BottleFeeding_Group_BreastMilk,
                            Items = new ObservableCollection<string>
                            {
                                Locale_ReferenceDataReportingGroups.BottleFeeding_BreastMilk
                            }
                        },
                        new ReferenceDataReportingGroup
                        {
                            GroupName = Locale_ReferenceDataReportingGroups.BottleFeeding_Group_Formula,
                            Items = new ObservableCollection<string>
                            {
                                Locale_ReferenceDataReportingGroups.BottleFeeding_Formula
                            }
                        }
                    }
                };
            }
            else
            {
                throw new ArgumentOutOfRangeException(nameof(referenceDataType), referenceDataType, null);
            }
        }

        /// <summary>
        /// Swallows every serializer exception and returns null, so callers cannot tell a corrupt
        /// payload from an absent one. Reads then fall back to defaults, while writes start from a
        /// fresh object that replaces the stored payload.
        /// </summary>
        private T DeserializeSettings<T>(FamilySettings settings) where T : class
        {
            try
            {
                return _serializer.Deserialize<T>(settings.Settings);
            }
            catch (Exception)
            {
            }
            return null;
        }

        /// <summary>
        /// Returns null when the family has no record of the given type. If several records match,
        /// the first one emitted by the loaded sequence wins.
        /// </summary>
        private async Task<FamilySettings> GetSettings(Guid familyId, FamilySettingTypeEnum settingType)
        {
            var familiesSettings = await this.LoadAsync(s => s.FamilyId == familyId).ConfigureAwait(false);
            var foundFamilySettings = await familiesSettings.Where(s => s.SettingType == settingType).FirstOrDefaultAsync();
            return foundFamilySettings;
        }

        /// <summary>
        /// An existing record is updated in place and keeps its CreatedOn; otherwise a new record
        /// stamped with local time is created. The payload is fully replaced, not merged.
        /// </summary>
        private async Task SaveSetting<T>(Guid familyId, FamilySettingTypeEnum settingType, T settingToSave)
        {
            var familiesSettings = await this.LoadAsync(s => s.FamilyId == familyId).ConfigureAwait(false);
            var existingSettings = await familiesSettings.Where(s => s.SettingType == settingType).FirstOrDefaultAsync();
            if (existingSettings == null)
            {
                existingSettings = new FamilySettings
                {
                    FamilyId = familyId,
                    CreatedOn = DateTime.Now,
                    SettingType = settingType
                };
            }

            existingSettings.Settings = _serializer.Serialize(settingToSave);

            await SaveAsync(existingSettings).ConfigureAwait(false);
        }
    }
}
