/*
 * Builds a PDF milestone report for the selected child, then either shows it in a viewer page or
 * hands it to the view model to email. GenerateReportCommand starts GenerateReport, which asks the
 * view model for the file name, milestones, age and date range. A PDF helper draws the header,
 * footer, title, age field and table, and the saved bytes go into the view model's PdfStream. An
 * analytics event is sent once a report is built, and if viewing fails the report is emailed
 * instead.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using FenraVel.Common.Helpers;
using FenraVel.Common.PCL.ViewModels.Reporting.Health;
using FenraVel.Common.PCL.ViewModels.Base;
using FenraVel.Common.Services;
using FenraVel.Models.Enums.Reporting;
using FenraVel.Models.Health;
using FenraVel.Resx.Reporting;
using FenraVel.Resx.Reporting.Documents;
using FenraVel.Resx.Shared;
using DalbeTro.Common.CustomControls.Base;
using Syncfusion.Pdf;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DalbeTro.Pages.Reporting.Health
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MilestoneReportPage : cBasePage
    {
        /// <summary>
        /// Read from the XAML binding context with "as", so it is null unless that context is a
        /// MilestoneReportViewModel; every later step expects it to be set.
        /// </summary>
        MilestoneReportViewModel _vm;
        bool _isPdfViewerAvailable;

        public MilestoneReportPage()
        {
            InitializeComponent();
            _vm = BindingContext as MilestoneReportViewModel;
            _isPdfViewerAvailable = GlobalServices.DeviceInfoService.IsPdfViewerAvailable();
            // Without a PDF viewer only emailing is possible, so the view button is hidden and the
            // email button spans both grid columns.
            if (!_isPdfViewerAvailable)
            {
                GenerateReportButtonView.IsVisible = false;
                Grid.SetColumn(GenerateReportButtonEmail, 0);
                Grid.SetColumnSpan(GenerateReportButtonEmail, 2);
            }
        }

        /// <summary>
        /// A new command is built on each read. The parameter's text "Email" selects emailing and
        /// any other value selects viewing; the task is discarded, so the command returns before
        /// the report is finished.
        /// </summary>
        public Command<object> GenerateReportCommand => new Command<object>(param =>
        {
            _ = GenerateReport(param.ToString() == "Email");
        });

        async Task GenerateReport(bool isEmail)
        {
            IsBusy = true;

            var selectedChildName = GlobalSettings.AppSettings.SelectedChild.Name;
            // Spaces are stripped for the file name only, so a child named "Ana Lu" gives "AnaLu"
            // in the file name but "Ana Lu" in the subject.
            _vm.InitFileNameAndSubject(
                string.Format(Locale_MilestoneReport.FileName_Format, selectedChildName.Replace(" ", "")),
                string.Format(Locale_MilestoneReport.EmailSubject, selectedChildName));

            var reportTitle = string.Format(Locale_MilestoneReportDoc.Report_Title, selectedChildName);

            var milestoneActivities = await _vm.LoadMilestonesForReport();

            // With no milestones the user is told, busy is cleared, and no PDF or analytics event
            // is produced.
            if (!milestoneActivities.Any())
            {
                await GlobalServices.NotificationService.DisplayMessageWithPromptAsync(
                    Locale_MilestoneReport.Notification_NoActivities_Caption,
                    Locale_MilestoneReport.Notification_NoActivities_Message, Locale_Shared.OkButtonLabel);
                IsBusy = false;
                return;
            }

            using (PdfDocument document = new PdfDocument())
            {
                var pdfHelper = new PediatricianReport.PdfHelper();
                pdfHelper.InitDoc(document, reportTitle);
                var page = document.Pages.Add();

                _ = page.GetClientSize().Width;

                pdfHelper.DrawHeader(document, page, Locale_MilestoneReportDoc.Report_HeaderLabel);
                pdfHelper.DrawFooter(document, page);

                string selectedDateRangeString =
                    EnumHelpers.DateRangeEnumToString(_vm.SelectedDateRange);

                if (_vm.SelectedDateRange == DateRangeEnum.All)
                {
                    selectedDateRangeString = string.Empty; // Empty the date range string here instead of modifying the description
                }

                var titleBottom = pdfHelper.DrawTitle(page, reportTitle,
                    string.Format(Locale_ReportDoc_Shared.Report_TimeSpan_SubTitle, selectedDateRangeString
                    , EnumHelpers.GetStartDateFromSelected(_vm.SelectedDateRange).ToString("MMM d"),
                        _vm.GetEndDateFromSelected().ToString("MMM d")));

               // Each draw call returns an element whose Bounds.Bottom is the y position for the
               // next one: the age field sits at x 0 under the title, and the table sits under the
               // age field.
               titleBottom = pdfHelper.DrawFieldWithValue(page, 0, titleBottom.Bounds.Bottom
                   , Locale_ReportDoc_Shared.Age_Label, _vm.Age);

               var columns = new List<string>
               {
                   Locale_MilestoneReportDoc.ColumnLabel_Milestone,
                   Locale_MilestoneReportDoc.ColumnLabel_Date,
                   Locale_MilestoneReportDoc.ColumnLabel_Age
               };

               // The notes column and the fourth cell of each row are both gated on IncludeNotes,
               // so every row has as many cells as there are columns, three or four.
               if (_vm.IncludeNotes)
               {
                   columns.Add(Locale_MilestoneReportDoc.ColumnLabel_Notes);
               }

               List<object[]> rows;

               if (_vm.IncludeNotes)
               {
                   rows = milestoneActivities.Select(m => new object[]
                   {
                       m.Description,
                       GlobalServices.LocaleDateTimeService.ConvertToDeviceShortDateFormat(m.OccurredDate),
                       _vm.CalculateAgeAtDateTime(m.OccurredDate),
                       m.Comment
                   }).ToList();
               }
               else
               {
                   rows = milestoneActivities.Select(m => new object[]
                   {
                       m.Description,
                       GlobalServices.LocaleDateTimeService.ConvertToDeviceShortDateFormat(m.OccurredDate),
                       _vm.CalculateAgeAtDateTime(m.OccurredDate)
                   }).ToList();
               }

               titleBottom = pdfHelper.DrawTable(page, titleBottom.Bounds.Bottom,
                   string.Empty, columns.ToArray(), rows, false);

                // A fresh stream replaces any earlier PdfStream on each run, and the document is
                // saved into it before Close disposes the document.
                _vm.PdfStream = new System.IO.MemoryStream();

                document.Save(_vm.PdfStream);

                document.Close(true);
            }

            var appSettings = GlobalSettings.AppSettings;
            int totalActivityCount = appSettings.MarketingAnalytics.ActivitiesRecordedCount;
            // Whole days since birth, for example 10 days and 3 hours gives 10. It stays 0 without
            // a birth date and is then sent as an empty string, as is a child born less than a day
            // ago.
            int babyAgeDays = 0;
            var childDateOfBirth = GlobalSettings.AppSettings.SelectedChild.BirthDate;

            if (childDateOfBirth.HasValue)
            {
                babyAgeDays = (DateTime.Now - childDateOfBirth.Value).Days;
            }

            GlobalServices.Analytics.TrackEvent("Reporting", "ReportRun", new Dictionary<string, string>
            {
                { "Name" , "MilestoneReport" },
                { "ActivityCount", totalActivityCount.ToString() },
                { "DaysOfUsage", (DateTime.Now - appSettings.UserAccount.CreatedOn).Days.ToString(CultureInfo.InvariantCulture) },
                { "BabyAgeInDays", babyAgeDays != 0 ? babyAgeDays.ToString(CultureInfo.InvariantCulture) : "" }
            });

            // If the viewer throws, the error is tracked and the report is emailed instead, so the
            // user still gets the file.
            if (!isEmail)
            {
                try
                {
                    await ViewPDF(_vm.PdfStream);
                }
                catch (System.Exception exception)
                {
                    GlobalServices.Analytics.TrackError(exception, "Method", nameof(ViewPDF), true);
                    _vm.IsBusy = false;
                    _vm.EmailReport();
                }
            }
            else
            {
                _vm.IsBusy = false;
                _vm.EmailReport();
            }
        }

        async Task ViewPDF(System.IO.Stream pdfStream)
        {
            // The viewer's email action routes to the same view model, and busy is cleared before
            // navigating so the indicator does not stay on behind the pushed page.
            var pdfViewerPage = new PDFViewerPage { PdfDocumentStream = pdfStream, Title = Title };
            pdfViewerPage.EmailAction = () => _vm.EmailReport();
            _vm.IsBusy = false;
            await Navigation.PushAsync(pdfViewerPage);
        }
    }
}
