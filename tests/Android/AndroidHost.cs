using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Android.App;
using Android.BillingClient.Api;
using Android.Content;
using Android.OS;
using DalbeTro.Android;
using FenraVel.Common.PCL.Contracts.Enums.Authentication;
using FenraVel.ViewModels.Settings.StartUp;
using Xamarin.Forms;
using Xunit;

// $DALBETRO_HOME (the host's files and the cloud's rows) and the app's settings are process-wide:
// a test that starts the app with a home of its own would move the files of any test beside it.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DalbeTro.Tests.Android
{
    /// <summary>The stand-in device is one per process: tests that use it run one at a time.</summary>
    [CollectionDefinition(Name, DisableParallelization = true)]
    public class AndroidHostCollection
    {
        public const string Name = "Android host";
    }

    /// <summary>Does the host's part, as the example does: starts and stops MainActivity.</summary>
    public static class AndroidHost
    {
        public static void UseFreshHome()
        {
            var home = Path.Combine(Path.GetTempPath(), "DalbeTroTests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(home);
            Environment.SetEnvironmentVariable("DALBETRO_HOME", home);
            PlayStore.Clear();
            NewProcess();
        }

        /// <summary>The app's process-wide flags start as in a new process (a fresh home is a fresh install).</summary>
        public static void NewProcess()
        {
            FenraVel.Common.Services.GlobalSettings.IsDemoVersion = false;
            FenraVel.Common.Services.GlobalSettings.IsDemoVersionOnboarding = false;
            FenraVel.Common.Services.GlobalSettings.IsOnboarding = false;
            FenraVel.Common.Services.GlobalSettings.IsInitialized = false;
            FenraVel.Common.Services.GlobalSettings.AddOnFeatures.ActualPurchaseLevel = FenraVel.Contracts.Enums.AppPurchaseLevelEnum.Unknown;
            FenraVel.Common.Services.GlobalSettings.AddOnFeatures.EffectivePurchaseLevel = FenraVel.Contracts.Enums.AppPurchaseLevelEnum.Unknown;
        }

        /// <summary>The device has just started: the boot receiver builds the container as on a phone.</summary>
        public static System.Threading.Tasks.Task BootAsync()
        {
            var boot = new global::Android.Content.Intent(global::Android.App.Application.Context, typeof(DalbeTro.Android.Services.Android.BootReceiver));
            return PendingIntent.GetBroadcast(global::Android.App.Application.Context, 0, boot, PendingIntentFlags.UpdateCurrent).SendAsync();
        }

        /// <summary>Time since the last start (StartApp).</summary>
        private static readonly Stopwatch SinceStart = new Stopwatch();

        public static MainActivity StartApp(bool freshHome = true)
        {
            if (freshHome)
                UseFreshHome();
            SinceStart.Restart();
            var activity = new MainActivity();
            activity.PerformCreate(null);
            activity.PerformStart();
            activity.PerformResume();
            Looper.MainLooper.WaitIdle(TimeSpan.FromSeconds(30));
            return activity;
        }

        public static void Stop(MainActivity activity)
        {
            activity.PerformPause();
            activity.PerformStop();
            activity.PerformDestroy();
            Looper.MainLooper.WaitIdle(TimeSpan.FromSeconds(30));
            // The process lives on, and so does the app's sync: the start's begins 1.8 s after it, and one asked for
            // while another runs waits its turn (looking each half second). It writes to the home and the account
            // the process holds when it gets there, so a later start or a fresh home waits until it is over: past
            // the start's delay, with no sync for a second.
            var quiet = Stopwatch.StartNew();
            Assert.True(WaitFor(() =>
            {
                if (FenraVel.Common.Services.GlobalSettings.AppSettings.IsBusySyncing)
                    quiet.Restart();
                return SinceStart.Elapsed > TimeSpan.FromSeconds(3) && quiet.Elapsed > TimeSpan.FromSeconds(1);
            }), "the stopped app's sync did not end");
        }

        /// <summary>
        /// Waits on the test's thread for work the app finishes on the main thread (navigation), so the test
        /// goes on off the main thread, where it can drive the activity.
        /// </summary>
        public static void WaitFor(System.Threading.Tasks.Task work)
        {
            if (!work.Wait(TimeSpan.FromSeconds(30)))
                throw new TimeoutException("The main thread did not finish the work in time.");
        }

        /// <summary>A tap: runs on the main thread, as a touch does.</summary>
        public static void Tap(Action tap) => Looper.MainLooper.Invoke(tap);

        /// <summary>Runs a command on the main thread, as a tap on its button does.</summary>
        public static void Run(System.Windows.Input.ICommand command) => Device.InvokeOnMainThreadAsync(() => command.Execute(null)).Wait();

        /// <summary>The entries an activity page's store holds.</summary>
        public static int Count(FenraVel.ViewModels.Base.Interfaces.IActivityViewModel vm) => System.Threading.Tasks.Task.Run(() => vm.GetActivityCount()).Result;

        /// <summary>An element and every element below it.</summary>
        public static System.Collections.Generic.IEnumerable<Element> Descendants(Element element) =>
            new[] { element }.Concat(((IElementController)element).LogicalChildren.ToList().SelectMany(Descendants));

        /// <summary>Waits (up to about ten seconds, the main thread idle between tries) until the condition holds.</summary>
        public static bool WaitFor(Func<bool> condition)
        {
            for (var i = 0; i < 100; i++)
            {
                Looper.MainLooper.WaitIdle(TimeSpan.FromSeconds(5));
                if (condition())
                    return true;
                Thread.Sleep(100);
            }
            return false;
        }

        /// <summary>Drops the dialogs left on the host (by earlier taps or tests).</summary>
        public static void ClearDialogs()
        {
            while (HostDevice.ShownDialogs.TryDequeue(out _)) { }
        }

        /// <summary>The next dialog the app shows (waits up to ten seconds), or null.</summary>
        public static Dialog NextDialog()
        {
            Dialog dialog = null;
            return WaitFor(() => HostDevice.ShownDialogs.TryDequeue(out dialog)) ? dialog : null;
        }

        public static void Press(Dialog dialog, DialogButtonType button)
        {
            Looper.MainLooper.Invoke(() => dialog.GetButton((int)button).PerformClick());
            Looper.MainLooper.WaitIdle(TimeSpan.FromSeconds(5));
        }

        /// <summary>Presses the button of the next dialog the app shows; fails when none is shown.</summary>
        public static void Answer(DialogButtonType button)
        {
            var dialog = NextDialog();
            Assert.True(dialog != null, "no prompt was shown");
            Press(dialog, button);
        }

        /// <summary>
        /// The start flow as a person taps through it (as StartTests does): Google sign-in as the account,
        /// the form the profile fills, the first child, No to its colours; returns on the favourites picker.
        /// </summary>
        public static MainActivity SignUp(string account = "ann.lee@example.com", string child = "Baby", bool freshHome = true)
        {
            var before = Environment.GetEnvironmentVariable("DALBETRO_ACCOUNT");
            Environment.SetEnvironmentVariable("DALBETRO_ACCOUNT", account);
            try
            {
                var activity = StartApp(freshHome);
                Settle(activity);
                Looper.MainLooper.Invoke(() => App.Locator.StartViewModel.SelectSignInMethodCommand.Execute(null));
                Settle(activity);
                Looper.MainLooper.Invoke(() => App.Locator.SelectSignInMethodViewModel.AuthenticateUser(AuthProviderTypeEnum.Google));
                var register = Assert.IsType<RegisterAccountViewModel>(Settle(activity).BindingContext);
                Looper.MainLooper.Invoke(() => register.RegisterAccountCommand.Execute(null));
                var create = Assert.IsType<CreateChildViewModel>(Settle(activity).BindingContext);
                ClearDialogs();
                Looper.MainLooper.Invoke(() => { create.ChildAccount.Name = child; create.AllDoneCommand.Execute(null); });
                Answer(DialogButtonType.Negative);
                // MainPage opens first and pushes the picker once its view model has loaded, which can take
                // longer than Settle's two quiet seconds on a busy machine.
                Assert.True(WaitFor(() => Settle(activity) is DalbeTro.Pages.Settings.EditFavoritesPage), "the favourites picker did not open");
                return activity;
            }
            finally
            {
                Environment.SetEnvironmentVariable("DALBETRO_ACCOUNT", before);
            }
        }

        /// <summary>The page on screen once it has stayed the same for two seconds (at most a minute).</summary>
        public static Page Settle(MainActivity activity)
        {
            var watch = Stopwatch.StartNew();
            Page last = null;
            var stableSince = TimeSpan.Zero;
            while (watch.Elapsed < TimeSpan.FromMinutes(1))
            {
                Looper.MainLooper.WaitIdle(TimeSpan.FromSeconds(5));
                var current = Visible(activity.ShownPage);
                if (current != last)
                {
                    last = current;
                    stableSince = watch.Elapsed;
                }
                else if (current != null && watch.Elapsed - stableSince >= TimeSpan.FromSeconds(2))
                {
                    break;
                }
                Thread.Sleep(200);
            }
            return last;
        }

        private static Page Visible(Page page)
        {
            while (page is NavigationPage navigationPage && navigationPage.CurrentPage != null && navigationPage.CurrentPage != page)
                page = navigationPage.CurrentPage;
            var modal = page?.Navigation?.ModalStack?.LastOrDefault();
            return modal != null && modal != page ? Visible(modal) : page;
        }
    }
}
