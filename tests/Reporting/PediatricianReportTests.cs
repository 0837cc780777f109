using System;
using System.IO;
using System.Linq;
using Android.Content;
using Android.OS;
using DalbeTro.Pages.Reporting.PediatricianReport;
using DalbeTro.Tests.Android;
using FenraVel.Common.PCL.ViewModels.Reporting.PediatricianReport;
using FenraVel.Common.Services;
using FenraVel.Contracts.Services.Navigation;
using FenraVel.Contracts.Services.Stores.Activity;
using FenraVel.Models.DailyActivity;
using FenraVel.Models.Enums;
using FenraVel.Models.Health;
using FenraVel.Resx.Reporting.Documents;
using PdfSharpCore.Pdf.IO;
using Xamarin.Forms;
using Xunit;

namespace DalbeTro.Tests.Reporting
{
    /// <summary>The pediatrician report as the app makes it: the page's email button on the started app's demo child.</summary>
    [Collection(AndroidHostCollection.Name)]
    public class PediatricianReportTests
    {
        [Fact]
        public void AFewDaysOfEntriesAreEmailedAsAPdfWhoseLongTableRunsOntoASecondPage()
        {
            var activity = AndroidHost.StartApp();
            AndroidHost.Settle(activity);
            App.Locator.StartViewModel.ConfigureDemoCommand.Execute(null);
            AndroidHost.Settle(activity);
            var child = GlobalSettings.AppSettings.SelectedChild;

            // Three days of diapers, each day with one supplement entry of thirty supplements.
            var container = App.CommonBootStrapper.Container;
            var diapers = container.Resolve<IChildActivityStore<DiaperChange>>();
            var supplements = container.Resolve<IChildActivityStore<Supplement>>();
            for (var day = 1; day <= 3; day++)
            {
                var date = DateTime.Today.AddDays(-day);
                diapers.SaveActivity(new DiaperChange { ChildId = child.ChildId, OccurredDate = date.AddHours(8), Type = DiaperChangeTypeEnum.Wet });
                diapers.SaveActivity(new DiaperChange { ChildId = child.ChildId, OccurredDate = date.AddHours(14), Type = DiaperChangeTypeEnum.Dirty, Color = "Yellow" });
                var supplement = new Supplement { ChildId = child.ChildId, OccurredDate = date.AddHours(9) };
                for (var i = 1; i <= 30; i++)
                    supplement.SupplementUsages.Add(new SupplementUsage { SupplementName = "Supplement " + i, DosageAmount = i, DosageType = "ml" });
                supplements.SaveActivity(supplement);
            }

            AndroidHost.WaitFor(container.Resolve<INavigationService>().NavigateToAsync(GlobalConstants.Pages.Reporting.PediatricianReportPage));
            var page = Assert.IsType<PediatricianReportPage>(App.NavigationPage.CurrentPage);
            while (HostDevice.StartedActivities.TryDequeue(out _)) { }

            Device.InvokeOnMainThreadAsync(() => page.GenerateReportCommand.Execute("Email")).Wait();
            Intent email = null;
            for (var i = 0; i < 100 && email == null; i++)
            {
                Looper.MainLooper.WaitIdle(TimeSpan.FromSeconds(5));
                if (!HostDevice.StartedActivities.TryDequeue(out email))
                    System.Threading.Thread.Sleep(100);
            }

            Assert.NotNull(email);
            Assert.Equal(Intent.ActionSend, email.Action);
            Assert.True(email.HasExtra(Intent.ExtraStream));
            var file = Path.Combine(activity.CacheDir.ToString(), "EmailAttachments", ((PediatricianReportViewModel)page.BindingContext).FileName);
            using (var pdf = File.OpenRead(file))
            {
                Assert.Equal(string.Format(Locale_PediatricianReportDoc.Report_Title, child.Name), PdfReader.Open(pdf, PdfDocumentOpenMode.ReadOnly).Info.Title);
                pdf.Position = 0;
                var pages = PdfHelperTests.PageContents(pdf);
                // The diaper table and the supplement table on the first page; the supplements go on, under their header, on the second.
                Assert.Equal(2, pages.Length);
                Assert.All(pages, content => Assert.Contains(PdfHelperTests.HeaderFill, content));
            }
            AndroidHost.Stop(activity);
        }
    }
}
