/*
 * Drives the pediatrician report end to end on the Android host: the app is started, the demo
 * child is configured, entries are saved straight into the container's stores, and the report page
 * is opened through the navigation service. A tap on the page's email command should either start
 * a send intent whose attached PDF can be read back from the cache, or show a no-entries dialog or
 * an upgrade offer and start nothing. HostDevice queues started activities and shown dialogs, so
 * each test drains them before the tap and dequeues afterwards.
 */
using System;
using System.IO;
using Android.App;
using Android.Content;
using Android.OS;
using DalbeTro.Android;
using DalbeTro.Pages.Reporting.PediatricianReport;
using DalbeTro.Tests.Android;
using FenraVel.Common.PCL.ViewModels.Messages;
using FenraVel.Common.PCL.ViewModels.Reporting.PediatricianReport;
using FenraVel.Common.Services;
using FenraVel.Contracts.Enums;
using FenraVel.Contracts.Services.Navigation;
using FenraVel.Contracts.Services.Stores.Activity;
using FenraVel.Contracts.Services.Stores.ApplicationSettings;
using FenraVel.Models.DailyActivity;
using FenraVel.Models.Enums;
using FenraVel.Models.Health;
using FenraVel.Models.Setting;
using FenraVel.Resx.Reporting.Documents;
using GalaSoft.MvvmLight.Messaging;
using PdfSharpCore.Pdf.IO;
using Xamarin.Forms;
using Xunit;
using AlertDialog = AndroidX.AppCompat.App.AlertDialog;
using static DalbeTro.Tests.Android.AndroidHost;

namespace DalbeTro.Tests.Reporting
{
    /// <summary>The pediatrician report as the app makes it: the page's email button on the started app's demo child.</summary>
    [Collection(AndroidHostCollection.Name)]
    public class PediatricianReportTests
    {
        /// <summary>
        /// Entries are added after the demo setup and before navigation, so the page's view model
        /// finds them when it loads.
        /// </summary>
        private static (MainActivity activity, PediatricianReportPage page) OpenReportForDemoChild(Action<Funq.Container, Child> addEntries)
        {
            var activity = AndroidHost.StartApp();
            AndroidHost.Settle(activity);
            App.Locator.StartViewModel.ConfigureDemoCommand.Execute(null);
            AndroidHost.Settle(activity);
            var container = App.CommonBootStrapper.Container;
            // The child handed to addEntries is the one the demo configuration left selected.
            addEntries(container, GlobalSettings.AppSettings.SelectedChild);

            AndroidHost.WaitFor(container.Resolve<INavigationService>().NavigateToAsync(GlobalConstants.Pages.Reporting.PediatricianReportPage));
            // Activities started and dialogs shown during start-up are dropped, so only what the
            // email tap causes is left to dequeue.
            while (HostDevice.StartedActivities.TryDequeue(out _)) { }
            ClearDialogs();
            // Fails unless the navigation stack's current page is the report page.
            return (activity, Assert.IsType<PediatricianReportPage>(App.NavigationPage.CurrentPage));
        }

        /// <summary>Taps the page's email button; returns the email the app then opens, if any.</summary>
        private static Intent Email(PediatricianReportPage page, int waits = 100)
        {
            // The command runs on the main thread and is waited for, but the email may be started
            // later, so the loop below polls for it.
            Device.InvokeOnMainThreadAsync(() => page.GenerateReportCommand.Execute("Email")).Wait();
            Intent email = null;
            // Each round lets the main looper go idle for up to 5 seconds and then checks for a
            // started activity, sleeping 100 ms if there is none; the default 100 rounds give up
            // after at least 10 seconds of sleeping and return null.
            for (var i = 0; i < waits && email == null; i++)
            {
                Looper.MainLooper.WaitIdle(TimeSpan.FromSeconds(5));
                if (!HostDevice.StartedActivities.TryDequeue(out email))
                    System.Threading.Thread.Sleep(100);
            }
            return email;
        }

        [Fact]
        public void AFewDaysOfEntriesAreEmailedAsAPdfWhoseLongTableRunsOntoASecondPage()
        {
            Child child = null;
            // Three days of diapers, each day with one supplement entry of thirty supplements.
            var (activity, page) = OpenReportForDemoChild((container, selected) =>
            {
                child = selected;
                var diapers = container.Resolve<IChildActivityStore<DiaperChange>>();
                var supplements = container.Resolve<IChildActivityStore<Supplement>>();
                // Each of the three previous days gets a wet and a dirty diaper and one supplement
                // entry with 30 usages of 1 to 30 ml.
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
            });

            var email = Email(page);

            Assert.NotNull(email);
            Assert.Equal(Intent.ActionSend, email.Action);
            Assert.True(email.HasExtra(Intent.ExtraStream));
            // The attachment is looked up in the cache's EmailAttachments folder under the file
            // name the page's view model holds.
            var file = Path.Combine(activity.CacheDir.ToString(), "EmailAttachments", ((PediatricianReportViewModel)page.BindingContext).FileName);
            using (var pdf = File.OpenRead(file))
            {
                // The PDF's title metadata is the localized report title formatted with the
                // child's name.
                Assert.Equal(string.Format(Locale_PediatricianReportDoc.Report_Title, child.Name), PdfReader.Open(pdf, PdfDocumentOpenMode.ReadOnly).Info.Title);
                // PdfReader has read the stream through, so it is rewound before the pages are
                // read again.
                pdf.Position = 0;
                var pages = PdfHelperTests.PageContents(pdf);
                // The diaper table and the supplement table on the first page; the supplements go on, under their header, on the second.
                Assert.Equal(2, pages.Length);
                // Both pages show the header fill, so the supplement table's header is repeated
                // where it continues.
                Assert.All(pages, content => Assert.Contains(PdfHelperTests.HeaderFill, content));
            }
            AndroidHost.Stop(activity);
        }

        [Fact]
        public void NoReportIsMadeWithoutTheHealthAddOnOrWithoutEntries()
        {
            // No entries are added, so the report's days are empty.
            var (activity, page) = OpenReportForDemoChild((container, child) => { });

            // Nothing in the report's days: the user is told, and nothing is sent.
            Assert.Null(Email(page, waits: 20));
            // The no-activities alert is the dialog the tap queued.
            Assert.True(HostDevice.ShownDialogs.TryDequeue(out var dialog));
            Assert.Equal(FenraVel.Resx.Reporting.Locale_PediatricianReport.Notification_NoActivities_Message, ((AlertDialog)dialog).Message);
            // Its positive button is clicked on the main looper to close it before the next tap.
            Looper.MainLooper.Invoke(() => dialog.GetButton((int)DialogButtonType.Positive).PerformClick());

            // Without the health add-on the upgrade offer is shown instead.
            GlobalSettings.AddOnFeatures.EffectivePurchaseLevel = AppPurchaseLevelEnum.Free;
            // Setting the purchase level to Free makes the tap send an upgrade offer message
            // instead; this handler captures it.
            DisplayUpgradeOfferForMenuItemMessage offer = null;
            Messenger.Default.Register<DisplayUpgradeOfferForMenuItemMessage>(this, m => offer = m);
            // Only 5 polling rounds are used, since no email is expected.
            Assert.Null(Email(page, waits: 5));
            Messenger.Default.Unregister(this);
            // With no message captured, offer is null and this equality fails before the next line
            // reads it.
            Assert.Equal(ValidMenuItems.AllHealth, offer?.ValidMenuItem);
            Assert.False(offer.HideCloseButton);
            AndroidHost.Stop(activity);
        }
    }
}
