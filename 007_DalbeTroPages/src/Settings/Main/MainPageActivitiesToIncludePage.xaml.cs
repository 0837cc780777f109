/*
 * Shows daily-activity and baby-care menu items as a grouped checklist sorted by display name, and
 * saves the unchecked ones as the main page's exclusion list. On load, an item is checked unless
 * its id is in the stored exclusions. Tapping a row flips its check mark. When the page
 * disappears, the ids of the unchecked rows are written back.
 */
using FenraVel.Common.Helpers;
using FenraVel.Common.Services;
using FenraVel.Resx.Settings.Main;
using FenraVel.ViewModels.Settings;
using FenraVel.Contracts.Services.Stores;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using DalbeTro.Common.CustomControls;

namespace DalbeTro.Pages.Settings.Main
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainPageActivitiesToIncludePage : global::DalbeTro.Common.CustomControls.Base.cBasePage
    {
        #region Constructors
        public MainPageActivitiesToIncludePage()
        {
            InitializeComponent();
            // Runs after InitializeComponent so the controls exist when the collection is assigned
            // and change notification fires.
            LoadData();
        }

        #endregion

        #region "Properties"

        #region MainPageActivitiesToSelect - ObservableCollection<GroupableSelectableMenuItem>
        private ObservableCollection<GroupableSelectableMenuItem> _mainPageActivitiesToSelect;
        public ObservableCollection<GroupableSelectableMenuItem> MainPageActivitiesToSelect
        {
            get { return _mainPageActivitiesToSelect; }
            set
            {
                // Assigning the same collection again raises no PropertyChanged.
                if (value == _mainPageActivitiesToSelect)
                    return;
                _mainPageActivitiesToSelect = value;
                OnPropertyChanged(nameof(MainPageActivitiesToSelect));
            }
        }
        #endregion

        #region SelectedItem - GroupableSelectableMenuItem
        public GroupableSelectableMenuItem SelectedItem
        {
            // Always returns null, so the list view never keeps a row highlighted and the setter
            // acts purely as a tap handler.
            get { return null; }
            set
            {
                if (value == null)
                    return;

                value.IsSelected = !value.IsSelected;
                // Clearing the list view's selection lets the same row be tapped again; that clear
                // re-enters this setter with null, which returns early.
                FavoritesListView.SelectedItem = null;
            }

        }
        #endregion
        #endregion

        #region Methods
        void LoadData()
        {
            // The daily activities and baby care activities can show on the main page.
            List<GroupableSelectableMenuItem> ActivitiesToSelect =
                App.Locator.GetAllAvailableMenuItems()
                    .Where(m => m.MenuItemType == FenraVel.Models.Enums.MenuItemTypes.DailyActivity
                        || m.MenuItemType == FenraVel.Models.Enums.MenuItemTypes.BabyCare)
                    .OrderBy(m => m.DisplayName)
                        .Select(m => new GroupableSelectableMenuItem()
                        {
                            MenuItem = m,
                            GroupName = FenraVel.Common.Helpers.EnumHelpers.GetMenuItemTypeNameFromEnum(m.MenuItemType)
                        }).ToList();

            var ActivitiesToRemove = GlobalSettings.AppSettings.MainPageActivitiesToExclude;
            foreach (var item in ActivitiesToSelect)
            {
                // All on an empty exclusion list is true, so every item starts checked; with
                // exclusions {5}, item 5 stays unchecked and item 7 is checked.
                if (ActivitiesToRemove.All(i => i != item.MenuItem.MenuItemId))
                    item.IsSelected = true;
            }

            this.MainPageActivitiesToSelect = ActivitiesToSelect.ToObservableCollection();
        }
        #endregion

        #region Page Lifecycle
        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            var ActivitiesToRemove = MainPageActivitiesToSelect.Where(i => !i.IsSelected).Select(i => i.MenuItem.MenuItemId).ToList();

            // Replaces the whole stored list, so it holds only ids of daily-activity and baby-care
            // items that are unchecked here.
            GlobalSettings.AppSettings.MainPageActivitiesToExclude = ActivitiesToRemove;

        }
        #endregion
    }
}
