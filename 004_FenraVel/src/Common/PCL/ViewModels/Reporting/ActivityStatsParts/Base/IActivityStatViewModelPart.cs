/*
 * Contract for one part of an activity stats view model, refreshed asynchronously from the report
 * data plus its daily average or median data.
 */
using System.Threading.Tasks;
using FenraVel.Common.PCL.ViewModels.Reporting.Data;
using FenraVel.Common.PCL.ViewModels.Reporting.PediatricianReport;

namespace FenraVel.Common.PCL.ViewModels.Reporting.ActivityStatsParts.Base
{
    public interface IActivityStatViewModelPart
    {
        Task RefreshData(ReportData reportData, ReportDailyAverageOrMedianData dailyData);
    }
}
