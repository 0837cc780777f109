/*
 * Builds a grid whose amount header shows the localized label plus a fluid unit suffix chosen by
 * the user's metric setting.
 */
using FenraVel.Resx.Reporting;
using Xamarin.Forms;
using static DalbeTro.Common.Constants;

namespace DalbeTro.Pages.Reporting.ActivityDetailParts
{
    public partial class BottleFeedingList : Grid
    {
        public BottleFeedingList()
        {
            // Runs first so TotalHeaderLabel exists before its text is set.
            InitializeComponent();
            // The unit is read only at construction, so a later metric change doesn't relabel
            // existing grids.
            TotalHeaderLabel.Text = $"{Locale_ActivityDetail.BottleFeeding_Amount_HeaderLabel} ({(FenraVel.Common.Services.GlobalSettings.AppSettings.UserAccount.UseMetric ? FenraVel.Resx.Shared.Locale_Shared.FluidMillilitersSuffix : FenraVel.Resx.Shared.Locale_Shared.FluidOuncesSuffix)})";
        }
    }
}
