/*
 * Extends the generic entity store for FamilySettings with asynchronous reads and saves of report
 * calculation settings and of report settings for each reference data type.
 */
using System;
using FenraVel.Models.Setting;
using FenraVel.Models.Enums.Reporting;
using FenraVel.Models.Setting.Reporting;
using FenraVel.Common.PCL.Contracts.Services.Stores;
using System.Threading.Tasks;

namespace FenraVel.Common.PCL.Common.Services.Store.Settings
{
	public interface IFamilySettingsStore : IEntityStore<FamilySettings>
    {
        Task<FamilyReportCalcSettings> GetCalcSettings(Guid familyId);

        /// <summary>
        /// Takes no id, so the implementing store decides which family counts as current.
        /// </summary>
        Task<FamilyReportCalcSettings> GetCalcSettingsForCurrentFamily();

        Task SaveCalcSettings(Guid familyId, FamilyReportCalcSettings settingToSave);

        Task<ReferenceDataReportSettings> GetReferenceDataReportSettingsForType (ApplicationSettings appSettings, ReferenceDataTypeEnum referenceDataType);

        Task SaveReferenceDataReportSettings(ApplicationSettings appSettings, ReferenceDataReportSettings reportSettingsToSave);
    }
}
