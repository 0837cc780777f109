/*
 * Code-behind for a pediatrician report page that builds a PDF summary of a child's logged
 * activities over the selected date range, then either opens it in a viewer or hands it to email.
 * GenerateReportCommand calls GenerateReport, which checks the health add-on, asks the view model
 * to load aggregated data, and draws a title, the age and one optional section per activity type
 * with a PdfHelper. Sections are stacked vertically: each drawing call returns a layout result
 * whose bottom edge is the starting y for the next call. The finished PDF is written to the view
 * model's PdfStream, an analytics event is sent, and the stream is shown in a PDFViewerPage or
 * emailed. The view model's IsBusy flag is cleared on each exit path that reaches the viewer, the
 * email step or the command's catch block.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using FenraVel.Common.PCL.Common.Services;
using FenraVel.Common.PCL.ViewModels.Base;
using FenraVel.Common.PCL.ViewModels.Messages;
using FenraVel.Common.PCL.ViewModels.Reporting.Data;
using FenraVel.Common.PCL.ViewModels.Reporting.PediatricianReport;
using FenraVel.Common.Helpers;
using FenraVel.Common.Services;
using FenraVel.Models.DailyActivity;
using FenraVel.Models.Enums;
using FenraVel.Models.Enums.Reporting;
using FenraVel.Models.Health;
using FenraVel.Models.Setting;
using FenraVel.Resx.Reporting;
using FenraVel.Resx.Reporting.Documents;
using FenraVel.Resx.Shared;
using FenraVel.ViewModels.Base;
using DalbeTro.Common.Resources.Converters.Enums;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Views;
using FenraVel.Resx;
using Syncfusion.Pdf;
using Syncfusion.Pdf.Graphics;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DalbeTro.Pages.Reporting.PediatricianReport
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PediatricianReportPage
    {
        /// <summary>
        /// View model taken from the binding context in the constructor; used for file name, busy
        /// state, emailing and the activity selection pages.
        /// </summary>
        private PediatricianReportViewModel _vm;
        /// <summary>
        /// Read once at construction; decides whether the on-screen view button exists at all.
        /// </summary>
        private readonly bool _isPdfViewerAvailable;

        public PediatricianReportPage()
        {
            InitializeComponent();
            // Read after InitializeComponent so it sees the binding context set by the markup; the
            // 'as' cast leaves it null if the context is some other type.
            _vm = BindingContext as PediatricianReportViewModel;
            _isPdfViewerAvailable = GlobalServices.DeviceInfoService.IsPdfViewerAvailable();

            // Without a PDF viewer only emailing is possible, so the view button is hidden and the
            // email button is moved to column 0 and stretched over both columns to fill the row.
            if (!_isPdfViewerAvailable)
            {
                GenerateReportButtonView.IsVisible = false;
                Grid.SetColumn(GenerateReportButtonEmail, 0);
                Grid.SetColumnSpan(GenerateReportButtonEmail, 2);
            }
        }

        /// <summary>
        /// Expression-bodied property, so a new Command instance is created each time the binding
        /// reads it.
        /// </summary>
        public Command SelectActivitiesCommand => new Command(SelectActivities);
        private void SelectActivities()
        {
            // Not awaited; passes the view model's current activity selection and a localized
            // label to the selection page.
            Navigation.PushAsync(
                new SelectActivitiesPage(Locale_PediatricianReport.SelectActivies_Label, _vm.SelectedMenuItems, true));
        }

        /// <summary>
        /// Same pattern as SelectActivitiesCommand, but for the separate selection that controls
        /// which sections print their notes.
        /// </summary>
        public Command SelectActivitiesForNotesCommand => new Command(SelectActivitiesForNotes);
        private void SelectActivitiesForNotes()
        {
            // Uses the notes selection collection, which GenerateReport later consults through
            // DisplayNotesForMenuItem.
            Navigation.PushAsync(
                new SelectActivitiesPage(Locale_PediatricianReport.SelectActivitiesWithNotes_Label, _vm.SelectedMenuItemsForNotes, true));
        }

        /// <summary>
        /// The command parameter picks the output: only a parameter whose string form is exactly
        /// "Email" sends the report by email, and any other value opens the viewer.
        /// </summary>
        public Command<object> GenerateReportCommand => new Command<object>(async param =>
        {
            try
            {
                // Every exception from building or showing the report ends up in the catch below,
                // including one from calling ToString on a null parameter.
                await GenerateReport(param.ToString() == "Email");
            }
            catch (System.Exception e)
            {
                // The error is logged to analytics first, then shown to the user with its message
                // inserted into the generic error text.
                GlobalServices.Analytics.TrackError(e, "method", "GenerateReport", true);
                await ErrorNotificationService.DisplayErrorMessageWithPromptAsync(
                    FenraVel.Resx.Locale_Main.GenericErrorOccurred_NotificationCaption,
                    string.Format(FenraVel.Resx.Locale_Main.GenericErrorOccurred_NotificationMessage, e.Message),
                    "Generate Pediatrician Report - Error: " + e.Message).ConfigureAwait(false);
                // Clears the busy flag so the page does not stay in a busy state after a failure.
                _vm.IsBusy = false;
            }
        });

        /// <summary>
        /// Builds the report PDF and then routes it to the viewer or to email; returns early
        /// without any PDF when the health add-on is off, the binding context is not the expected
        /// view model, or the data load returns null.
        /// </summary>
        private async Task GenerateReport(bool isEmail)
        {
            // The report depends on the health add-on; without it the upgrade offer is shown with
            // its close button visible and nothing is generated.
            if (!GlobalSettings.AddOnFeatures.IsHealthEnabled)
            {
                DisplayUpgradeToUnlockHealth(false);
                return;
            }
            
            // The selected child's name feeds the file name, email subject and report title.
            var childName = GlobalSettings.AppSettings.SelectedChild.Name;
            // Spaces are stripped only for the file name, so a child named "Ana Lee" yields
            // "AnaLee" in the file name but "Ana Lee" in the subject.
            _vm.InitFileNameAndSubject(string.Format(Locale_PediatricianReport.FileName_Format, childName.Replace(" ", "")), 
                string.Format(Locale_PediatricianReport.EmailSubject, childName));

            var reportTitle = string.Format(Locale_PediatricianReportDoc.Report_Title, childName);

            // Local copy read from BindingContext again; a null result ends generation silently.
            var vm = BindingContext as PediatricianReportViewModel;
            if (vm == null)
                return;

            // Aggregated per-day figures plus raw activity lists for the chosen range come back in
            // one object; null means there is nothing to report.
            var reportData = await vm.LoadData();

            if (reportData == null)
                return;

            // Shortcut to the daily average or median figures used by every section's table.
            var dailyAverageOrMedians = reportData.DailyAverageOrMedianData;

            // The using block disposes the document once it has been saved to the stream.
            using (PdfDocument doc = new PdfDocument())
            {
                var pdfHelper = new PdfHelper();
                pdfHelper.InitDoc(doc, reportTitle);

                // First page; later sections draw on doc.LastPage() so they land on the last page
                // in the document rather than on this reference.
                PdfPage page = doc.Pages.Add();

                // Client width drives the table widths below, for example width / 3 for diapers
                // and the full width for night sleep.
                var width = page.GetClientSize().Width;
                pdfHelper.DrawHeader(doc, page, Locale_PediatricianReportDoc.Report_Type_HeaderLabel);
                pdfHelper.DrawFooter(doc, page);

                // For a custom range the range name is blanked, so the subtitle carries only the
                // start and end dates, each formatted like "Mar 5".
                var enumString = FenraVel.Common.Helpers.EnumHelpers.DateRangeEnumToString(vm.SelectedDateRange);

                if (vm.SelectedDateRange == DateRangeEnum.Custom)
                    enumString = string.Empty;

                PdfLayoutResult lastResult = pdfHelper.DrawTitle(page, reportTitle, string.Format(Locale_PediatricianReportDoc.Report_SubTitle, enumString,
                    vm.SelectedDateRange.GetStartDateFromSelected().ToString("MMM d"), vm.GetEndDateFromSelected().ToString("MMM d")));

                // Age line goes directly under the title block; its result starts the vertical
                // chain for the sections.
                lastResult = pdfHelper.DrawFieldWithValue(page, 0, lastResult.Bounds.Bottom, Locale_PediatricianReportDoc.Age_Label, vm.Age);

                // Each section below is drawn only when its data exists, so a range with no diaper
                // changes produces no diaper block and the next section moves up.
                if (reportData.DiaperChanges.Any())
                {
                    lastResult = pdfHelper.DrawTable(doc.LastPage(), lastResult.Bounds.Bottom, Locale_PediatricianReportDoc.Diapers_Section_Label,
                        new[] {Locale_PediatricianReportDoc.Diaper_Wet_ColumnLabel, Locale_PediatricianReportDoc.Diaper_Dirty_ColumnLabel},
                        new List<object []> {new object []{dailyAverageOrMedians.DiapersDailyWet.ToString(""), dailyAverageOrMedians.DiapersDailyDirty.ToString("")}}, false, width / 3);

                    // Saved so the colors and consistency lists can both start at this same y,
                    // side by side under the table.
                    var tableBottom = lastResult.Bounds.Bottom;

                    // Blank colors are dropped, entries are ordered by occurrence date and
                    // repeated colors are removed.
                    var dailyColors = reportData.DiaperChanges.Where(a => !string.IsNullOrWhiteSpace(a.Color)).OrderBy(a=>a.OccurredDate).Select(a=>a.Color).Distinct().ToArray();

                    var colorsResult = pdfHelper.DrawFieldWithValues(doc.LastPage(), 0, tableBottom,
                        Locale_PediatricianReportDoc.Diaper_ColorsSeen_Label, dailyColors, lastResult);

                    // When no colors were listed, consistency starts at the left margin; otherwise
                    // it starts 30 points to the right of the colors block.
                    var consistencyXPos = dailyColors.Length == 0 ? 0 : colorsResult.Bounds.Right + 30;

                    var consistencyResult = pdfHelper.DrawFieldWithValues(doc.LastPage(), consistencyXPos, tableBottom,
                        Locale_PediatricianReportDoc.Diaper_ConsistencySeen_Label,
                        reportData.DiaperChanges.Where(a => !string.IsNullOrWhiteSpace(a.Consistency))
                            .OrderBy(a => a.OccurredDate)
                            .Select(a => a.Consistency).Distinct().ToArray(), colorsResult);

                    // The taller of the two side-by-side blocks becomes lastResult, so the next
                    // element starts below both; heights of 40 and 60 pick the consistency block.
                    lastResult = consistencyResult.Bounds.Height > colorsResult.Bounds.Height ? consistencyResult : colorsResult;

                    // Notes print only for activity types the view model reports as enabled for
                    // notes; each note carries its date through FormatNote.
                    if (vm.DisplayNotesForMenuItem(FenraVel.Contracts.Services.Stores.ApplicationSettings.ValidMenuItems.Diaper))
                        lastResult = pdfHelper.DrawFieldWithValues(doc.LastPage(), 0, lastResult.Bounds.Bottom,
                            Locale_PediatricianReportDoc.Notes_Label,
                            reportData.DiaperChanges.Where(a => !string.IsNullOrWhiteSpace(a.Comment))
                                .OrderBy(a => a.OccurredDate)
                                .Select(a => FormatNote(a.OccurredDate, a.Comment))
                                .ToArray(), lastResult);
                }

                if (reportData.BreastFeedings.Any())
                {
                    // One-row table of daily figures, two-thirds of the page wide.
                    lastResult = pdfHelper.DrawTable(doc.LastPage(), lastResult.Bounds.Bottom,
                        Locale_PediatricianReportDoc.BreastFeeding_Section_Label,
                        new[]
                        {
                            Locale_PediatricianReportDoc.BreastFeeding_Sessions_ColumnLabel,
                            Locale_PediatricianReportDoc.BreastFeeding_SessionAvgLength_ColumnLabel,
                            Locale_PediatricianReportDoc.BreastFeeding_LBSessionAvgLength_ColumnLabel,
                            Locale_PediatricianReportDoc.BreastFeeding_RBSessionAvgLength_ColumnLabel
                        },
                        new List<object[]>
                        {
                            new object[] {dailyAverageOrMedians.BreastFeedingSessionCount.ToString(), 
                                string.Format(Locale_PediatricianReportDoc.BreastFeeding_LengthValue_Label, dailyAverageOrMedians.BreastFeedingMinsPerSession.ToString("####")),
                                string.Format(Locale_PediatricianReportDoc.BreastFeeding_LengthValue_Label, dailyAverageOrMedians.BreastFeedingLBMinsPerSession.ToString("####")),
                                string.Format(Locale_PediatricianReportDoc.BreastFeeding_LengthValue_Label, dailyAverageOrMedians.BreastFeedingRBMinsPerSession.ToString("####")),
                            }
                        }, false, width *2 / 3);

                    if (vm.DisplayNotesForMenuItem(FenraVel.Contracts.Services.Stores.ApplicationSettings.ValidMenuItems.BreastFeeding))
                        lastResult = pdfHelper.DrawFieldWithValues(doc.LastPage(), 0, lastResult.Bounds.Bottom,
                            Locale_PediatricianReportDoc.Notes_Label,
                            reportData.BreastFeedings.Where(a => !string.IsNullOrWhiteSpace(a.Comment))
                                .OrderBy(a => a.OccurredDate)
                                .Select(a => FormatNote(a.OccurredDate, a.Comment))
                                .ToArray(), lastResult);
                }

                if (reportData.BottleFeedings.Any())
                {
                    // The volume unit follows the account's metric setting and is inserted into
                    // both amount column headers.
                    var vol = GlobalSettings.AppSettings.UserAccount.UseMetric
                        ? Locale_Shared.FluidMillilitersSuffix
                        : Locale_Shared.FluidOuncesSuffix;

                    // One row per bottle content type, with daily count, amount per bottle and
                    // daily amount.
                    var data = dailyAverageOrMedians.BottleFeedingDailyAverageOrMedianItems.Select(i => new object[]
                    {
                        i.Contents, i.DailyCount.ToString(), i.DailyAmountPerBottle.ToString(), i.DailyAmount.ToString()
                    }).ToList();

                    // A totals row is added only when there are at least two content types, for
                    // example formula and breast milk giving three rows; its per-bottle cell is
                    // left empty.
                    if (dailyAverageOrMedians.BottleFeedingDailyAverageOrMedianItems.Count > 1)
                        //add totals row
                        data.Add(new object[]
                        {
                            Locale_PediatricianReportDoc.Totals_Label, dailyAverageOrMedians.BottleFeedingDailyCount.ToString(),
                            "", dailyAverageOrMedians.BottleFeedingDailyAmount.ToString()
                        });

                    lastResult = pdfHelper.DrawTable(doc.LastPage(), lastResult.Bounds.Bottom,
                        Locale_PediatricianReportDoc.BottleFeeding_Section_Label,
                        new[]
                        {
                            Locale_PediatricianReportDoc.BottleFeeding_Contents_ColumnLabel,
                            Locale_PediatricianReportDoc.BottleFeeding_Count_ColumnLabel,
                            string.Format(Locale_PediatricianReportDoc.BottleFeeding_Bottle_Amt_ColumnLabel, vol),
                            string.Format(Locale_PediatricianReportDoc.BottleFeeding_Day_Amt_ColumnLabel, vol)
                        }, data, useDashAsNone: true, customWidth: width / 2);

                    // Reactions from all bottle feedings are flattened into one list and
                    // deduplicated; this field is drawn whenever the bottle section is, even when
                    // no feeding has reactions.
                    lastResult = pdfHelper.DrawFieldWithValues(doc.LastPage(), 0, lastResult.Bounds.Bottom,
                        Locale_PediatricianReportDoc.Reactions_Label,
                        reportData.BottleFeedings.Where(a => a.Reactions.Count > 0)
                            .OrderBy(a => a.OccurredDate)
                            .SelectMany(a => a.Reactions).Distinct().ToArray(), lastResult);

                    if (vm.DisplayNotesForMenuItem(FenraVel.Contracts.Services.Stores.ApplicationSettings.ValidMenuItems.BottleFeeding))
                        lastResult = pdfHelper.DrawFieldWithValues(doc.LastPage(), 0, lastResult.Bounds.Bottom,
                            Locale_PediatricianReportDoc.Notes_Label,
                            reportData.BottleFeedings.Where(a => !string.IsNullOrWhiteSpace(a.Comment))
                                .OrderBy(a => a.OccurredDate)
                                .Select(a => FormatNote(a.OccurredDate, a.Comment))
                                .ToArray(), lastResult);
                }

                // Sleep records are split by type: this table appears when at least one night
                // sleep exists, and the nap table below appears independently.
                if (reportData.Sleepings.Any(s => s.SleepType == SleepTypeEnum.NightSleep))
                {
                    lastResult = pdfHelper.DrawTable(doc.LastPage(), lastResult.Bounds.Bottom,
                        Locale_PediatricianReportDoc.Sleeping_Night_TableLabel,
                        new[] {Locale_PediatricianReportDoc.Sleeping_Night_SleepTime_ColumnLabel, Locale_PediatricianReportDoc.Sleeping_Night_Interruptions_ColumnLabel, Locale_PediatricianReportDoc.Sleeping_Night_InterruptionLength_ColumnLabel, Locale_PediatricianReportDoc.Sleeping_Night_InterruptionReasons_ColumnLabel },
                        new List<object[]>
                        {
                            new object[]{TimeSpanHelpers.TimeSpanToLongFormattedString(new TimeSpan(0, dailyAverageOrMedians.SleepingDailyNightSleepLengthInMinutes, 0)),
                                dailyAverageOrMedians.SleepingDailyNightInterruptionsCount.ToString(),
                                TimeSpanHelpers.TimeSpanToLongFormattedString(new TimeSpan(0, dailyAverageOrMedians.SleepingDailyNightInterruptionLengthInMinutes, 0)),
                                string.Join(Environment.NewLine, reportData.SleepingNightInterruptionReasons)},
                        }, useDashAsNone: false, customWidth: width);

                    // Night and nap notes are both gated by the single Sleeping notes setting, but
                    // each list is filtered to its own sleep type.
                    if (vm.DisplayNotesForMenuItem(FenraVel.Contracts.Services.Stores.ApplicationSettings.ValidMenuItems.Sleeping))
                        lastResult = pdfHelper.DrawFieldWithValues(doc.LastPage(), 0, lastResult.Bounds.Bottom,
                            Locale_PediatricianReportDoc.Notes_Label,
                            reportData.Sleepings.Where(a => a.SleepType == SleepTypeEnum.NightSleep && !string.IsNullOrWhiteSpace(a.Comment))
                                .OrderBy(a => a.OccurredDate)
                                .Select(a => FormatNote(a.OccurredDate, a.Comment))
                                .ToArray(), lastResult);
                }

                if (reportData.Sleepings.Any(s => s.SleepType == SleepTypeEnum.Nap))
                {
                    // Nap table: daily count, total nap time per day and typical length of one
                    // nap, two-thirds of the page wide.
                    lastResult = pdfHelper.DrawTable(doc.LastPage(), lastResult.Bounds.Bottom,
                    Locale_PediatricianReportDoc.Sleeping_Nap_TableLabel,
                    new[] { Locale_PediatricianReportDoc.Sleeping_Nap_Count_ColumnLabel, Locale_PediatricianReportDoc.Sleeping_Nap_DailyLength_ColumnLabel, Locale_PediatricianReportDoc.Sleeping_Nap_NapLength_ColumnLabel },
                    new List<object[]>
                    {
                        new object[]{dailyAverageOrMedians.SleepingDailyNapCount.ToString(),
                            TimeSpanHelpers.TimeSpanToLongFormattedString(new TimeSpan(0, dailyAverageOrMedians.SleepingDailyNapTotalSessionsLengthMinutes, 0)),
                            TimeSpanHelpers.TimeSpanToLongFormattedString(new TimeSpan(0, dailyAverageOrMedians.SleepingDailyNapSessionLengthInMinutes, 0))},
                    }, useDashAsNone: false, customWidth: width * 2 / 3);

                    if (vm.DisplayNotesForMenuItem(FenraVel.Contracts.Services.Stores.ApplicationSettings.ValidMenuItems.Sleeping))
                        lastResult = pdfHelper.DrawFieldWithValues(doc.LastPage(), 0, lastResult.Bounds.Bottom,
                            Locale_PediatricianReportDoc.Notes_Label,
                            reportData.Sleepings.Where(a => a.SleepType == SleepTypeEnum.Nap && !string.IsNullOrWhiteSpace(a.Comment))
                                .OrderBy(a => a.OccurredDate)
                                .Select(a => FormatNote(a.OccurredDate, a.Comment))
                                .ToArray(), lastResult);
                }

                if (reportData.Supplements.Any())
                {
                    // Dosage amounts use the shared decimal format and are followed by the dosage
                    // type, giving one row per supplement.
                    var data = dailyAverageOrMedians.SupplementDailyAverageOrMedianItems.Select(i => new object[]
                    {
                        i.SupplementName,
                        i.DosageAmountPerSession.ToString(GlobalConstants.DecimalAmountToStringFormatter) + " " + i.DosageType, 
                        i.CountPerDay.ToString(),
                        i.DosageAmountPerDay.ToString(GlobalConstants.DecimalAmountToStringFormatter) + " " + i.DosageType
                    }).ToList();

                    lastResult = pdfHelper.DrawTable(doc.LastPage(), lastResult.Bounds.Bottom,
                        Locale_PediatricianReportDoc.Supplement_Section_Label,
                        new[]
                        {
                            Locale_PediatricianReportDoc.Supplement_Supplement_ColumnLabel,
                            Locale_PediatricianReportDoc.Supplement_AmountPerDose_ColumnLabel,
                            Locale_PediatricianReportDoc.Supplement_CountPerDay_ColumnLabel,
                            Locale_PediatricianReportDoc.Supplement_AmountPerDay_ColumnLabel

                        }, data, useDashAsNone: true, customWidth: width / 1.5f);

                    // As with bottles, reactions are collected from every supplement entry and
                    // deduplicated.
                    lastResult = pdfHelper.DrawFieldWithValues(doc.LastPage(), 0, lastResult.Bounds.Bottom,
                        Locale_PediatricianReportDoc.Reactions_Label,
                        reportData.Supplements.Where(a => a.Reactions.Count > 0)
                            .OrderBy(a => a.OccurredDate)
                            .SelectMany(a => a.Reactions).Distinct().ToArray(), lastResult);

                    if (vm.DisplayNotesForMenuItem(FenraVel.Contracts.Services.Stores.ApplicationSettings.ValidMenuItems.Supplement))
                        lastResult = pdfHelper.DrawFieldWithValues(doc.LastPage(), 0, lastResult.Bounds.Bottom,
                            Locale_PediatricianReportDoc.Notes_Label,
                            reportData.Supplements.Where(a => !string.IsNullOrWhiteSpace(a.Comment))
                                .OrderBy(a => a.OccurredDate)
                                .Select(a => FormatNote(a.OccurredDate, a.Comment))
                                .ToArray(), lastResult);
                }

                // The illness block also needs the medication figures to be non-null, since its
                // table is built from them.
                if (reportData.Illnesses.Any() && dailyAverageOrMedians.IllnessMedicationDailyAverageOrMedianItems != null)
                {
                    var data = dailyAverageOrMedians.IllnessMedicationDailyAverageOrMedianItems.Select(i => new object[]
                    {
                        i.MedicationName,
                        i.DosageAmountPerSession.ToString(GlobalConstants.DecimalAmountToStringFormatter) + " " + i.DosageType, 
                        i.CountPerDay.ToString(CultureInfo.CurrentUICulture),
                        i.DosageAmountPerDay.ToString(GlobalConstants.DecimalAmountToStringFormatter) + " " + i.DosageType
                    }).ToList();

                    lastResult = pdfHelper.DrawTable(doc.LastPage(), lastResult.Bounds.Bottom,
                        Locale_PediatricianReportDoc.IllnessMedication_Section_Label,
                        new[]
                        {
                            Locale_PediatricianReportDoc.IllnessMedication_IllnessMedication_ColumnLabel,
                            Locale_PediatricianReportDoc.IllnessMedication_AmountPerDose_ColumnLabel,
                            Locale_PediatricianReportDoc.IllnessMedication_CountPerDay_ColumnLabel,
                            Locale_PediatricianReportDoc.IllnessMedication_AmountPerDay_ColumnLabel
                        }, data, useDashAsNone: true, customWidth: width / 1.5f);

                    // Only illnesses that have a comment and at least one usage with a non-blank
                    // medication name contribute notes.
                    if (vm.DisplayNotesForMenuItem(FenraVel.Contracts.Services.Stores.ApplicationSettings.ValidMenuItems.Illness))
                        lastResult = pdfHelper.DrawFieldWithValues(doc.LastPage(), 0, lastResult.Bounds.Bottom,
                            Locale_PediatricianReportDoc.Notes_Label,
                            reportData.Illnesses.Where(a => !string.IsNullOrWhiteSpace(a.Comment) && a.MedicationUsages.Any(m=>!string.IsNullOrWhiteSpace(m.Medication))).OrderBy(a => a.OccurredDate)
                                .Select(a => FormatNote(a.OccurredDate, a.Comment))
                                .ToArray(), lastResult);
                }

                if (reportData.TummyTimes.Any())
                {
                    // Splits fractional minutes into whole minutes and seconds: 7.75 becomes 7
                    // minutes and Math.Floor(0.75 * 60) = 45 seconds.
                    var totalLengthMins = Math.Floor(dailyAverageOrMedians.TummyTimeSessionDailyLengthInMins);
                    var totalLengthSecs =
                        Math.Floor((dailyAverageOrMedians.TummyTimeSessionDailyLengthInMins - totalLengthMins) * 60);

                    lastResult = pdfHelper.DrawTable(doc.LastPage(), lastResult.Bounds.Bottom,
                        Locale_PediatricianReportDoc.TummyTime_Section_Label,
                        new[] {Locale_PediatricianReportDoc.TummyTime_SessionCount_ColumnLabel, Locale_PediatricianReportDoc.TummyTime_Length_ColumnLabel},
                        new List<object[]>
                            {new object[]
                            {
                                dailyAverageOrMedians.TummyTimeSessionsPerDay.ToString(),
                                string.Format(Locale_PediatricianReportDoc.TummyTime_Length_ValueFormat,
                                    totalLengthMins, totalLengthSecs)
                            }
                            }, false, width / 3);

                    // Lifted-head and achievements fields both start at this y so they sit on one
                    // line below the table.
                    var tableBottom = lastResult.Bounds.Bottom;

                    var liftedHeadSessionLengthInMins = dailyAverageOrMedians.TummyTimeLiftedHeadSessionLengthInMins;
                    // The lifted-head field is skipped when its length is zero or less, which also
                    // changes where achievements are placed.
                    if (liftedHeadSessionLengthInMins > 0)
                        lastResult = pdfHelper.DrawFieldWithValue(doc.LastPage(), 0, tableBottom,
                            Locale_PediatricianReportDoc.TummyTime_LiftedHead_Label,
                            string.Format(Locale_PediatricianReportDoc.TummyTime_LiftedHeadFor_ValueFormat,
                                liftedHeadSessionLengthInMins.ToString("")));

                    if (reportData.TummyTimeDidPushUp || reportData.TummyTimeDidRolledLeft || reportData.TummyTimeDidRolledRight)
                    {
                        // Achievements not reached are empty strings here and are filtered out
                        // before drawing, so only reached ones are listed.
                        var anyAchievements = new List<string>
                        {
                            reportData.TummyTimeDidPushUp ? Locale_PediatricianReportDoc.TummyTime_PushedUpOnForearms_Label : string.Empty,
                            reportData.TummyTimeDidRolledLeft ? Locale_PediatricianReportDoc.TummyTime_RolledLeft_Label : string.Empty,
                            reportData.TummyTimeDidRolledRight ? Locale_PediatricianReportDoc.TummyTime_RolledRight_Label : string.Empty
                        };

                        // When the lifted-head field was drawn, lastResult is that field, so
                        // achievements start 30 points to its right; otherwise they start at the
                        // left margin.
                        var xPos = liftedHeadSessionLengthInMins > 0 ? lastResult.Bounds.Right + 30 : 0;

                        lastResult = pdfHelper.DrawFieldWithValues(doc.LastPage(), xPos, tableBottom,
                                Locale_PediatricianReportDoc.TummyTime_Achievements_Label, anyAchievements.Where(a=>!string.IsNullOrWhiteSpace(a)).ToArray(), lastResult);
                    }

                    if (vm.DisplayNotesForMenuItem(FenraVel.Contracts.Services.Stores.ApplicationSettings.ValidMenuItems.TummyTime))
                        lastResult = pdfHelper.DrawFieldWithValues(doc.LastPage(), 0, lastResult.Bounds.Bottom,
                            Locale_PediatricianReportDoc.Notes_Label,
                            reportData.TummyTimes.Where(a => !string.IsNullOrWhiteSpace(a.Comment))
                                .OrderBy(a => a.OccurredDate)
                                .Select(a => FormatNote(a.OccurredDate, a.Comment))
                                .ToArray(), lastResult);
                }

                // The saved PDF lives on the view model so both the viewer and the email step can
                // use it after the document is closed.
                vm.PdfStream = new MemoryStream();
                // Save the document.
                doc.Save(vm.PdfStream);
                doc.Close(true);
            }

            //add analytics
            var settings = GlobalSettings.AppSettings;
            // Analytics are sent after the PDF is built and before it is shown or emailed.
            var totalActivitiesCount = settings.MarketingAnalytics.ActivitiesRecordedCount;
            var ageInDays = 0;
            var birthdate = GlobalSettings.AppSettings.SelectedChild.BirthDate;
            if (birthdate.HasValue)
            {
                // Whole days since birth; a missing birth date leaves it at zero.
                ageInDays = (DateTime.Now - birthdate.Value).Days;
            }

            // A zero age, from no birth date or a birth today, is sent as an empty string; day
            // counts use the invariant culture so they do not change with device locale.
            GlobalServices.Analytics.TrackEvent("Reporting", "ReportRun", new Dictionary<string, string>
            {
                {"Name", "PediatricianReport"},
                {"ActivityCount", totalActivitiesCount.ToString()},
                {
                    "DaysOfUsage",
                    (DateTime.Now - settings.UserAccount.CreatedOn).Days.ToString(CultureInfo.InvariantCulture)
                },
                {
                    "BabyAgeInDays",
                    ageInDays != 0 ? ageInDays.ToString(CultureInfo.InvariantCulture) : ""
                }
            });
            
            // If the viewer throws, the error is logged and the report is emailed instead, so the
            // user still gets the document.
            if (!isEmail)
            {
                try
                {
                    await ViewPDF(vm.PdfStream);
                }
                catch (Exception e)
                {
                    GlobalServices.Analytics.TrackError(e, "Method", "ViewPDF", true);
                    _vm.IsBusy = false;
                    _vm.EmailReport();
                }
            }
            else
            {
                // On the email path the busy flag is cleared first, then the view model takes over
                // emailing.
                _vm.IsBusy = false;
                _vm.EmailReport();
            }
        }

        /// <summary>
        /// Produces "date : comment" with the date in the device's short date format, and is used
        /// by every notes list.
        /// </summary>
        private static string FormatNote(DateTime date, string comment)
        {
            return $"{GlobalServices.LocaleDateTimeService.ConvertToDeviceShortDateFormat(date)} : {comment}";
        }
        
        /// <summary>
        /// Shows the PDF in a viewer page titled like this page, whose email action sends the same
        /// report through the view model.
        /// </summary>
        private async Task ViewPDF(Stream pdfStream)
        {
            PDFViewerPage viewerPage = new PDFViewerPage();

            viewerPage.PdfDocumentStream = pdfStream;
            viewerPage.Title = this.Title;

            viewerPage.EmailAction = () => 
            {
                _vm.EmailReport();
            };

            // Busy state is cleared before navigation so it is not still set while the viewer is
            // on screen.
            _vm.IsBusy = false;
            await Navigation.PushAsync(viewerPage);
        }

        /// <summary>
        /// Runs on every appearance, including the return from an activity selection page, so
        /// filter properties are re-raised and the view reflects any changed selections.
        /// </summary>
        protected override void OnAppearing()
        {
            (BindingContext as PediatricianReportViewModel)?.RaisePropertyChangedForFilters();
            
            // The upgrade offer appears automatically only on the first appearance, and then with
            // its close button hidden.
            if (_isFirstAppearing && !GlobalSettings.AddOnFeatures.IsHealthEnabled)
            {
                DisplayUpgradeToUnlockHealth(true);
            }
            _isFirstAppearing = false;

            base.OnAppearing();
        }

        private void DisplayUpgradeToUnlockHealth(bool hideCloseButton)
        {
            // Sent through the default messenger; the flag chooses whether the offer can be
            // closed.
            Messenger.Default.Send(new DisplayUpgradeOfferForMenuItemMessage(FenraVel.Contracts.Services.Stores.ApplicationSettings.ValidMenuItems.AllHealth, hideCloseButton));
        }

        /// <summary>
        /// Starts true and is cleared at the end of the first OnAppearing.
        /// </summary>
        private bool _isFirstAppearing = true;
    }
}
