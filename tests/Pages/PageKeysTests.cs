using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Android.OS;
using DalbeTro.Android;
using DalbeTro.Tests.Android;
using FenraVel.Common.Services;
using FenraVel.Contracts.Enums;
using FenraVel.Contracts.Services.Navigation;
using FenraVel.Models.DailyActivity;
using FenraVel.Models.Enums;
using FenraVel.Models.Health;
using FenraVel.ViewModels;
using FenraVel.ViewModels.Base.Interfaces;
using Xamarin.Forms;
using Xunit;

namespace DalbeTro.Tests.Pages
{
    /// <summary>
    /// Every page key opens its page, bound to its view model, from the demo set up as a user sets it up.
    /// </summary>
    [Collection(AndroidHostCollection.Name)]
    public class PageKeysTests
    {
        /// <summary>Every key of GlobalConstants.Pages, from its nested classes.</summary>
        private static IEnumerable<string> PageKeys(Type type) =>
            type.GetFields(BindingFlags.Public | BindingFlags.Static).Where(f => f.FieldType == typeof(string)).Select(f => (string)f.GetValue(null))
                .Concat(type.GetNestedTypes().SelectMany(PageKeys));

        /// <summary>
        /// The keys whose page has another name; every other key names its page class.
        /// </summary>
        private static readonly Dictionary<string, string> PagesUnderAnotherName = new Dictionary<string, string>
        {
            { GlobalConstants.Pages.SelectFavoriteMenuItemsPage, "EditFavoritesPage" },
            { GlobalConstants.Pages.Settings.StartUp.SelectSignInMethodPageAsRoot, "SelectSignInMethodPage" },
            { GlobalConstants.Pages.Settings.StartUp.RegisterPage, "RegisterAccountPage" },
            { GlobalConstants.Pages.Health.GrowthPercentilePage, "GrowthPage" },
            { GlobalConstants.Pages.MilkBank.MilkBankSettingsPage, "MilkBankMainSettingsPage" },
            { GlobalConstants.Pages.DailyActivity.DailyActivityMainPage, "DailyActivityMainPage" },
            { GlobalConstants.Pages.BabyCare.BabyCareMainPage, "BabyCareMainPage" },
        };

        /// <summary>
        /// Pages that bind no view model of their own: the start page's panel holds its view model,
        /// the help and farewell pages show fixed text, and the export page takes the view model of
        /// the activity page that opens it.
        /// </summary>
        private static readonly HashSet<string> PagesWithoutOwnViewModel = new HashSet<string>
        {
            "StartPage", "HelpMainPage", "HelpVideosPage", "DeleteProfileAndDataCompletePage", "ExportActivityDataPage"
        };

        [Fact]
        public void EveryPageKeyOpensItsPageWithItsViewModel()
        {
            var activity = DemoApp.Start();
            try
            {
                foreach (var key in PageKeys(typeof(GlobalConstants.Pages)).Distinct())
                {
                    var page = key == GlobalConstants.Pages.ProFamilyAssignmentPage ? OpenFamilyAssignment(activity) : DemoApp.Open(activity, key);

                    Assert.Equal(PagesUnderAnotherName.TryGetValue(key, out var name) ? name : key, page.GetType().Name);
                    if (!PagesWithoutOwnViewModel.Contains(page.GetType().Name))
                    {
                        Assert.True(page.BindingContext != null, key + " opened with no view model");
                    }
                }
            }
            finally
            {
                DemoApp.Stop(activity);
            }
        }

        /// <summary>
        /// The family-assignment page needs its view model's data first: the app opens it through
        /// the message a family-wide purchase sends, which prepares the view model and navigates.
        /// </summary>
        private static Page OpenFamilyAssignment(MainActivity activity)
        {
            Device.BeginInvokeOnMainThread(() => GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(new FenraVel.Common.PCL.Common.Messages.SelectFamilyForFamilyIAPMessage(AppPurchaseLevelEnum.ProFamily)));
            return AndroidHost.Settle(activity);
        }
    }
}
