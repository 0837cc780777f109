/*
 * Contract for a daily activity detail part that replaces its history list using the family calc
 * settings, clears it, and reports its entry count.
 */
using FenraVel.Contracts.Models.Activity;
using System;
using System.Collections.Generic;
using FenraVel.Models.Setting.Reporting;

namespace FenraVel.ViewModels.Reporting.DailyActivity.ActivityDetailParts
{
    public interface IActivityDetailViewModelPart
    {
        void UpdateHistoryList(List<IActivity> newHistoryList, FamilyReportCalcSettings calcSettings);
        void ClearHistoryList();
        Int32 HistoryCount { get; }
    }
}
