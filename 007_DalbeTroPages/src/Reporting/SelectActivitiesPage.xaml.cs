/*
 * Lets the user toggle selections on a list of menu items, working on wrapper copies and writing
 * the choices back when the page disappears. The constructor wraps each incoming item in a
 * GroupableSelectableMenuItem that copies its selection flag and gets a group name derived from
 * its menu item type. Taps on the list flip a wrapper's flag through SelectedItem. OnDisappearing
 * then copies the flags back onto the caller's items by matching menu items.
 */
using FenraVel.Common.Helpers;
using FenraVel.ViewModels.Settings;
using FenraVel.ViewModels.SelectableData;
using DalbeTro.Common.CustomControls.Base;
using System.Collections.Generic;
using System.Linq;
using DalbeTro.Common.CustomControls.FontAwesome;
using FenraVel.Resx.Reporting.Documents;
using FenraVel.Contracts.Services.Stores.ApplicationSettings;
using Xamarin.Forms.Xaml;

namespace DalbeTro.Pages.Reporting
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SelectActivitiesPage : cBasePage
    {
        List<SelectableMenuItem> _menuItems;
        List<GroupableSelectableMenuItem> _groupedMenuItems;
        public bool IsPediatricianReport { get; }

        public SelectActivitiesPage(string pageTitle, List<SelectableMenuItem> menuItems, bool isPediatricianReport)
        {
            IsPediatricianReport = isPediatricianReport;

            _menuItems = menuItems;

            // Toggles on these wrappers do not reach the caller's list until UpdateSourceItems
            // runs.
            GroupedMenuItems = _menuItems.Select(i => new GroupableSelectableMenuItem() { IsSelected = i.IsSelected, MenuItem = i.MenuItem, GroupName = EnumHelpers.GetMenuItemTypeNameFromEnum(i.MenuItem.MenuItemType)}).ToList();

            InitializeComponent();

            Title = pageTitle;
        }

        public List<GroupableSelectableMenuItem> GroupedMenuItems
        {
            get => _groupedMenuItems;
            set
            {
                if (value == _groupedMenuItems) return;

                _groupedMenuItems = value;
                OnPropertyChanged(nameof(GroupedMenuItems));
            }
        }

        public GroupableSelectableMenuItem SelectedItem
        {
            // Always returns null, so the setter acts purely as a tap handler.
            get => null;
            set
            {
                if (value == null) return;

                value.IsSelected = !value.IsSelected;
                // Clearing the list selection re-enters this setter with null, which the check
                // above ignores; it also lets the same row be tapped again to toggle back.
                MenuItemsListView.SelectedItem = null;
            }
        }

        private void UpdateSourceItems()
        {
            foreach (SelectableMenuItem sourceItem in _menuItems)
            {
                // The first wrapper with a matching MenuItem wins; a source item with no match
                // keeps its old flag.
                GroupableSelectableMenuItem sourceItemChanged = GroupedMenuItems.FirstOrDefault(g => g.MenuItem == sourceItem.MenuItem);

                if(sourceItemChanged != null)
                {
                    sourceItem.IsSelected = sourceItemChanged.IsSelected;
                }
            }
        }

        protected override void OnDisappearing()
        {
            // OnDisappearing also fires when another page covers this one, so selections are
            // written back then too, not only when the page closes.
            UpdateSourceItems();

            base.OnDisappearing();
        }
    }
}
