/*
 * Onboarding page that splits the favorite menu items into two lists by position, hides the
 * navigation back button, makes the hardware back button do nothing, and records an analytics
 * event when it is built.
 */
using Xamarin.Forms;
using System.Linq;
using System.Collections.ObjectModel;
using FenraVel;
using FenraVel.Common.Services;
using FenraVel.Contracts.Services;
using FenraVel.Contracts.Services.Stores;
using DalbeTro.Common;
using DalbeTro.Common.CustomControls;
using DalbeTro.Common.CustomControls.Base;
using DalbeTro.Pages.MainPage;
using FenraVel.Models.Enums;
using FenraVel.Models.Setting;
using FenraVel.Resx.Settings.StartUp;
using MenuItem = FenraVel.Models.Setting.MenuItem;

namespace DalbeTro.Pages.Settings.StartUp
{
    public partial class SelectFirstActivityPage : cBasePage
    {
        public SelectFirstActivityPage()
        {
            // The lists are filled before InitializeComponent runs, because these properties raise
            // no change notification when they are reassigned.
            RefreshFavoriteMenuItems();
            InitializeComponent();
            NavigationPage.SetHasBackButton(this, false);
            GlobalServices.Analytics.TrackEvent("Onboarding", "SelectFirstActivity");
       }

        public ObservableCollection<MenuItem> EvenFavoriteMenuItems
        {
            get;
            set;
        }
        public ObservableCollection<MenuItem> OddFavoriteMenuItems
        {
            get;
            set;
        }

        private void RefreshFavoriteMenuItems()
        {
            // An empty list leaves both columns empty.
            var main = App.Locator.Main.FavoriteMenuItems.ToList();

            var odd = new ObservableCollection<MenuItem>();
            var even = new ObservableCollection<MenuItem>();

            for(int i = 0; i < main.Count; i++)
            {
                // Zero-based positions 0, 2, 4 go to the even list and 1, 3 go to the odd list, so
                // five favorites give three even items and two odd items.
                if (i % 2 == 0)
                {
                    even.Add(main[i]);
                }
                else
                {
                    odd.Add(main[i]);
                }
            }

            EvenFavoriteMenuItems = even;
            OddFavoriteMenuItems = odd;
        }


        protected override bool OnBackButtonPressed()
        {
            // Returning true marks the back press as handled, so the page cannot be left this way.
            return true;
        }
    }
}
