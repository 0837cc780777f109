// Does Android's part for the app, on the Android stand-in: creates MainActivity, runs its lifecycle
// (create, start, resume), lets the app settle, prints the page it shows and any notification posted,
// then pauses and stops the activity so the app saves its state. Data lives under $DALBETRO_HOME.
using System;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using Android.App;
using Android.Content;
using Android.OS;
using DalbeTro.Android;
using DalbeTro.Pages.Settings.StartUp;
using FenraVel.Common.PCL.Contracts.Enums.Authentication;
using FenraVel.ViewModels.Settings.StartUp;
using Xamarin.Forms;

namespace DalbeTro.Example
{
    public static class Program
    {
        public static int Main()
        {
            var failed = false;
            Looper.UnhandledException += (s, e) => failed = true;
            Console.WriteLine("DALBETRO_HOME: " + HostDevice.Home);

            var activity = new MainActivity();
            activity.PerformCreate(null);
            activity.PerformStart();
            activity.PerformResume();

            var page = Settle(activity, TimeSpan.FromSeconds(60));
            // With an account to sign in and no profile yet, the start flow sets one up; a second run shows MainPage.
            if (Environment.GetEnvironmentVariable("DALBETRO_ACCOUNT") != null && page is WelcomePage)
                page = SetUp(activity);
            Console.WriteLine("Page shown: " + Describe(page));
            foreach (var posted in HostDevice.NotificationManager.GetActiveNotifications())
            {
                var extras = posted.Notification.Extras;
                Console.WriteLine($"Notification {posted.Id}: {extras.GetString(Notification.ExtraTitle)} - {extras.GetString(Notification.ExtraText)}");
            }

            activity.PerformPause();
            activity.PerformStop();
            Looper.MainLooper.WaitIdle(TimeSpan.FromSeconds(30));
            return failed ? 1 : 0;
        }

        /// <summary>
        /// Taps through the start flow as a person would: sign in with Google (the stand-in signs in
        /// DALBETRO_ACCOUNT), create the account and family on the form the Google profile fills, name
        /// the first child and decline to pick its colours first. Returns the page the flow ends on.
        /// </summary>
        private static Page SetUp(MainActivity activity)
        {
            Tap(() => App.Locator.StartViewModel.SelectSignInMethodCommand.Execute(null));
            Settle(activity, TimeSpan.FromSeconds(60));
            Tap(() => App.Locator.SelectSignInMethodViewModel.AuthenticateUser(AuthProviderTypeEnum.Google));
            var page = Settle(activity, TimeSpan.FromSeconds(60));
            if (page?.BindingContext is RegisterAccountViewModel register)
            {
                Tap(() => register.RegisterAccountCommand.Execute(null));
                page = Settle(activity, TimeSpan.FromSeconds(60));
            }
            if (page?.BindingContext is CreateChildViewModel child)
            {
                Tap(() => { child.ChildAccount.Name = "Baby"; child.AllDoneCommand.Execute(null); });
                var prompt = NextDialog();
                if (prompt != null)
                    Tap(() => prompt.GetButton((int)DialogButtonType.Negative).PerformClick());
                page = Settle(activity, TimeSpan.FromSeconds(60));
            }
            return page;
        }

        /// <summary>The next dialog the app shows (within ten seconds), or null.</summary>
        private static Dialog NextDialog()
        {
            for (var i = 0; i < 50; i++)
            {
                Looper.MainLooper.WaitIdle(TimeSpan.FromSeconds(5));
                if (HostDevice.ShownDialogs.TryDequeue(out var dialog))
                    return dialog;
                Thread.Sleep(200);
            }
            return null;
        }

        private static void Tap(Action tap) => Looper.MainLooper.Invoke(tap);

        /// <summary>
        /// Waits until the main thread is idle and the page on screen has stayed the same for two
        /// seconds (the start view model routes asynchronously), at most <paramref name="timeout"/>.
        /// </summary>
        private static Page Settle(MainActivity activity, TimeSpan timeout)
        {
            var watch = Stopwatch.StartNew();
            Page last = null;
            var stableSince = TimeSpan.Zero;
            while (watch.Elapsed < timeout)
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

        /// <summary>The page the user sees: through navigation stacks to their top page.</summary>
        private static Page Visible(Page page)
        {
            while (page is NavigationPage navigationPage && navigationPage.CurrentPage != null && navigationPage.CurrentPage != page)
                page = navigationPage.CurrentPage;
            var modal = page?.Navigation?.ModalStack?.LastOrDefault();
            return modal != null && modal != page ? Visible(modal) : page;
        }

        private static string Describe(Page page)
        {
            if (page == null)
                return "(none)";
            var text = $"{page.GetType().FullName} \"{page.Title}\"";
            if (page is TabbedPage tabbedPage)
                text += " tabs: " + string.Join(", ", tabbedPage.Children.Select(c => $"{c.GetType().Name} \"{c.Title}\""));
            return text;
        }
    }
}
