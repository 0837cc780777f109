/*
 * Generic contract for loading report data of type T, which must derive from ReportData and have a
 * parameterless constructor.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using FenraVel.Common.PCL.ViewModels.Reporting.Data;
using FenraVel.Contracts.Services.Stores.ApplicationSettings;
using FenraVel.Models.Setting.Reporting;

namespace FenraVel.Common.PCL.ViewModels.Reporting.Service
{
    public interface IReportDataService<T> where T: ReportData, new()
    {
       /// <summary>
       /// The child id is nullable, so the family can be set without choosing a child.
       /// </summary>
       void SetChildAndFamilyIds(Guid familyId, Guid? childId);

        /// <summary>
        /// LoadData takes no ids, so the family and child it uses come from SetChildAndFamilyIds
        /// being called beforehand.
        /// </summary>
        Task<T> LoadData(
            List<ValidMenuItems> activitiesToLoad, 
            DateTime startDate, 
            DateTime endDate, 
            FamilyReportCalcSettings familyReportCalcSettings);
    }
}
