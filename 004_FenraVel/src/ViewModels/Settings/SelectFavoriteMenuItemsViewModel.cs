/*
 * Lets the user choose favorite menu items and drag-sort three lists (favorites, glance and stat
 * summary), then saves the choices to the application settings. The constructor joins the full
 * menu list with the stored favorites to build selectable rows grouped by type.
 * RefreshSortingItems rebuilds the three sorted lists from those rows, and SortItemDropped
 * renumbers the active list after a drag. The tab index drives SelectedMainPageTab and
 * ActiveSortingList. Save copies the favorites ranks back onto the rows, stores favorites and
 * sorting in GlobalSettings.AppSettings, and navigates according to the onboarding flags.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using GalaSoft.MvvmLight.Command;
using FenraVel.Common.Helpers;
using FenraVel.Common.PCL.Models.Enums.Setting;
using FenraVel.Common.Services;
using FenraVel.Contracts.Services.Navigation;
using FenraVel.Models.Enums;
using FenraVel.Models.Setting;
using FenraVel.Resx.Settings.MenuItems;
using FenraVel.ViewModels.Base;
using ApplicationSettings = FenraVel.Contracts.Services.Stores.ApplicationSettings;

namespace FenraVel.ViewModels.Settings
{
	public class SelectFavoriteMenuItemsViewModel : BrimebexViewModelBase
    {
		#region Fields
		private readonly ViewModelLocator _locator;

		/// <summary>
		/// Stored favorites, read once in the constructor; an empty list stands in for null so the
		/// join in PopulateSelectableFavoritesFromCurrent matches nothing instead of failing.
		/// </summary>
		private List<MenuItemPart> _currentFavorites;
		private ObservableCollection<GroupableSelectableMenuItem> _selectableMenuItems;

		private RangeObservableCollection<MenuItem> _sortedFavoriteItems;
		private RangeObservableCollection<MenuItem> _sortedGlanceItems;
		private RangeObservableCollection<MenuItem> _sortedStatItems;
		private List<string> _availableMainPageTabs;
		private int _selectedMainPageTabIndex;
		#endregion

		public SelectFavoriteMenuItemsViewModel(
			INavigationService navigationService,
			List<MenuItem> allMenuItems,
			ViewModelLocator locator) : base(navigationService)
		{
			_locator = locator;
			_currentFavorites = GlobalSettings.AppSettings.FavoriteMenuItemParts ?? new List<MenuItemPart>();
			PopulateSelectableFavoritesFromCurrent(allMenuItems);
		}

		private void PopulateSelectableFavoritesFromCurrent(List<MenuItem> masterMenuList)
		{
			// Copies each master item into a new MenuItem, so the rank changes below touch only
			// the copies. It then left-joins the copies with the stored favorites by MenuItemId
			// and orders the result by DisplayName. For example, with masters A (id 1) and B (id
			// 2) and favorites [{id 2, rank 3}], the rows are (A, null) and (B, {2, 3}). A
			// duplicate favorite id yields a duplicate row.
			var combinedAvailableAndChosenMenuItem = masterMenuList.Select(m => new MenuItem
			  {
				  DisplayName = m.DisplayName,
				  DisplayImage = m.DisplayImage,
				  DisplayGlyph = m.DisplayGlyph,
				  ShowDisplayImage = m.ShowDisplayImage,
				  MenuItemId = m.MenuItemId,
				  MenuItemType = m.MenuItemType,
				  Rank = m.Rank
			  })
			  .ToList().GroupJoin(
				_currentFavorites,
				master => master.MenuItemId,
				current => current.MenuItemId,
				(master, joinedMasterCurrent) => new {master, joinedMasterCurrent})
			  .SelectMany(a => a.joinedMasterCurrent.DefaultIfEmpty(), (a, selected) => new {a, selected})
												  .OrderBy(a => a.a.master.DisplayName)
												  .Select(a => new
												  {
													  a.selected, a.a.master
												  })
												  .ToList();

			foreach (var sortedMenuItem in combinedAvailableAndChosenMenuItem.Where(m => m.selected != null))
			{
				// For a stored favorite, its saved rank replaces the master rank, so the favorites
				// list opens in the order the user saved.
				sortedMenuItem.master.Rank = sortedMenuItem.selected.Rank;
			}
			// A row is selected only when the join found a stored favorite for it; GroupName is
			// derived from the item's type for grouped display.
			SelectableMenuItems = combinedAvailableAndChosenMenuItem
			  .Select(m => new GroupableSelectableMenuItem
						   {
							   IsSelected = m.selected != null,
							   MenuItem = m.master,
							   GroupName = EnumHelpers.GetMenuItemTypeNameFromEnum(m.master.MenuItemType)
						   }).ToObservableCollection();
		}

		#region Properties

		public ObservableCollection<GroupableSelectableMenuItem> SelectableMenuItems
		{
			get { return _selectableMenuItems; }
			set
			{
				_selectableMenuItems = value;
				RaisePropertyChanged(() => SelectableMenuItems);
			}
		}

		public RangeObservableCollection<MenuItem> SortedFavoriteItems
		{
			// Created on first read, so callers and the sorting methods never see a null
			// collection.
			get { return _sortedFavoriteItems ?? (_sortedFavoriteItems = new RangeObservableCollection<MenuItem>()); }
			set
			{
				// Skips the change notification when the value equals the current one.
				if (Equals(value, _sortedFavoriteItems))
					return;
				_sortedFavoriteItems = value;
				RaisePropertyChanged(() => SortedFavoriteItems);
			}
		}
		public RangeObservableCollection<MenuItem> SortedGlanceItems
		{
			get { return _sortedGlanceItems ?? (_sortedGlanceItems = new RangeObservableCollection<MenuItem>()); }
			set
			{
				if (Equals(value, _sortedGlanceItems))
					return;
				_sortedGlanceItems = value;
				RaisePropertyChanged(() => SortedGlanceItems);
			}
		}
		public RangeObservableCollection<MenuItem> SortedStatItems
		{
			get { return _sortedStatItems ?? (_sortedStatItems = new RangeObservableCollection<MenuItem>()); }
			set
			{
				if (Equals(value, _sortedStatItems))
					return;
				_sortedStatItems = value;
				RaisePropertyChanged(() => SortedStatItems);
			}
		}
		
		/// <summary>
		/// Entry order must match the index mapping in SelectedMainPageTab (0 favorites, 1 glance,
		/// 2 stat summary); reordering one without the other selects the wrong list.
		/// </summary>
		public List<string> AvailableMainPageTabs => _availableMainPageTabs ??
													 (_availableMainPageTabs = new List<string>
													 {
														 EnumHelpers.MainPageTabTypeEnumToString(MainPageTabTypeEnum
															 .Favorites),
														 EnumHelpers.MainPageTabTypeEnumToString(MainPageTabTypeEnum
															 .Glance),
														 EnumHelpers.MainPageTabTypeEnumToString(MainPageTabTypeEnum
															 .StatSummary)
													 });

		#endregion

		#region Fields & Properties

		public int SelectedMainPageTabIndex
		{
			get { return _selectedMainPageTabIndex; }
			set
			{
				if (value == _selectedMainPageTabIndex)
					return;

				_selectedMainPageTabIndex = value;
				// SelectedMainPageTab and ActiveSortingList are computed from the index, so they
				// are notified here as well, or bindings would keep showing the old list.
				RaisePropertyChanged(() => SelectedMainPageTabIndex);
				RaisePropertyChanged(() => SelectedMainPageTab);
				RaisePropertyChanged(() => ActiveSortingList);
				GlobalServices.Analytics.TrackEventDuringOnboarding("SelectingFavoritesTab",
					new Dictionary<string, string>
					{
						{"Tab", this.SelectedMainPageTab.ToString()}
					}
				);
			}
		}

		public MainPageTabTypeEnum SelectedMainPageTab
		{
			get
			{
				// Any index outside 0 to 2 maps to Unknown, and ActiveSortingList then returns
				// null.
				switch (SelectedMainPageTabIndex)
				{
					case 0:
						return MainPageTabTypeEnum.Favorites;

					case 1:
						return MainPageTabTypeEnum.Glance;

					case 2:
						return MainPageTabTypeEnum.StatSummary;

					default:
						return MainPageTabTypeEnum.Unknown;
				}
			}
		}

		public RangeObservableCollection<MenuItem> ActiveSortingList
		{
			get
			{
				switch (SelectedMainPageTab)
				{
					case MainPageTabTypeEnum.Favorites:
						return SortedFavoriteItems;

					case MainPageTabTypeEnum.Glance:
						return SortedGlanceItems;

					case MainPageTabTypeEnum.StatSummary:
						return SortedStatItems;

					default:
						return null;
				}
			}
		}

		private void RefreshSortedFavoriteItems()
		{
			// OrderBy is stable, so selected items with equal ranks keep the alphabetical order of
			// SelectableMenuItems.
			var sortedItemList = SelectableMenuItems.Where(m => m.IsSelected)
													.Select(m => m.MenuItem)
													.OrderBy(m => m.Rank)
													.ToList();

			SortedFavoriteItems.ClearWithAddRange(sortedItemList);
		}

		private void RefreshSortedGlanceItems()
		{
			List<MenuItemPart> existingSorting;
			// Only the first refresh, while the list is still empty, reads the stored glance
			// order; later refreshes keep the order the user has already dragged into place.
			if (SortedGlanceItems.Count == 0) //we need to get the current DB glance sorting
			{
				existingSorting = GlobalSettings.AppSettings.GlanceSortingMenuItemParts;
			}
			else //we have the options sorted and will add the lack of sorting items to this sorting.
			{
				existingSorting = SortedGlanceItems.Select(m => new MenuItemPart { MenuItemId = m.MenuItemId, Rank = m.Rank }).ToList();
			}

			//Daily Activities don't have a single glance section.  We create one on demand
			var selectedTypesForGlance = SelectableMenuItems
				.Where(m => m.IsSelected && (m.MenuItem.MenuItemType == MenuItemTypes.DailyActivity || m.MenuItem.MenuItemId == ApplicationSettings.ValidMenuItems.BreastFeeding || (int)m.MenuItem.MenuItemId == 801))
				.Select(m => m.MenuItem)
				.ToList();
			// This combined feedings entry is appended on every refresh, whether or not any
			// feeding item is selected.
			selectedTypesForGlance.Add(new MenuItem
			{
				DisplayName = Locale_MenuItems.DailyActivity_AllFeedings,
				MenuItemId = (ApplicationSettings.ValidMenuItems)800,
				DisplayGlyph = "\ue03c"
			});

			// The entries built here are new objects with only glyph, name, id and rank, so
			// renumbering the glance list never changes the ranks in SelectableMenuItems. For
			// example, with stored [{Diaper, 1}] and selections Diaper and Sleeping, the result is
			// Diaper at rank 1 and then Sleeping at rank 99.
			var sortedItemList = selectedTypesForGlance
				.GroupJoin(
					existingSorting,
					menuItem => menuItem.MenuItemId,
					existingSort => existingSort.MenuItemId,
					(menuItem, mj) => new { menuItem, mj })
				.SelectMany(a => a.mj.DefaultIfEmpty(),//This turns the join into a left outter join
					(a, menuItemSort) => new MenuItem
					{
						DisplayGlyph = a.menuItem.DisplayGlyph,
						DisplayName = a.menuItem.DisplayName,
						MenuItemId = a.menuItem.MenuItemId,
						Rank = menuItemSort == null ? 99 : menuItemSort.Rank //We make any without a rank right next to each other
					})
				.OrderBy(m => m.Rank)  //These are ordered by rank
				.ThenBy(m => m.DisplayName)  //Then display name, which should get those items without a rank
				.ToList();

			// Refills the existing collection instead of assigning a new one, so the bound list
			// instance stays the same.
			SortedGlanceItems.ClearWithAddRange(sortedItemList);
		}

		private void RefreshSortedStatItems()
		{
			List<MenuItemPart> existingSorting;
			if (SortedStatItems.Count == 0) //we need to get the current DB stat sorting
			{
				existingSorting = GlobalSettings.AppSettings.StatsSortingMenuItemParts;
			}
			else //we have the options sorted and will add the lack of sorting items to this sorting.
			{
				existingSorting = SortedStatItems.Select(m => new MenuItemPart { MenuItemId = m.MenuItemId, Rank = m.Rank }).ToList();
			}

			// Only these eight items can appear in the stat summary list, and only when they are
			// selected as favorites.
			var activitiesToLoad = new List<ApplicationSettings.ValidMenuItems>
			{
				ApplicationSettings.ValidMenuItems.Diaper,
				ApplicationSettings.ValidMenuItems.BottleFeeding,
				ApplicationSettings.ValidMenuItems.SolidFoodFeeding,
				ApplicationSettings.ValidMenuItems.Sleeping,
				ApplicationSettings.ValidMenuItems.TummyTime,
				ApplicationSettings.ValidMenuItems.Growth,
				ApplicationSettings.ValidMenuItems.MedicineCabinet,
				ApplicationSettings.ValidMenuItems.Pumping
			};

			// Uses the same left join as the glance list: unranked items get 99 and fall in behind
			// the ranked ones in name order.
			var sortedItemList = SelectableMenuItems.Where(m => m.IsSelected && activitiesToLoad.Any(a => a == m.MenuItem.MenuItemId))
													.Select(m => m.MenuItem)
													.ToList()
													.GroupJoin(
														existingSorting,
														menuItem => menuItem.MenuItemId,
														existingSort => existingSort.MenuItemId,
														(menuItem, mj) => new { menuItem, mj })
													.SelectMany(a => a.mj.DefaultIfEmpty(),//This turns the join into a left outter join
																(a, menuItemSort) => new MenuItem
																{
																	DisplayGlyph = a.menuItem.DisplayGlyph,
																	DisplayName = a.menuItem.DisplayName,
																	MenuItemId = a.menuItem.MenuItemId,
																	Rank = menuItemSort == null ? 99 : menuItemSort.Rank //We make any without a rank right next to each other
																}
													)
													.OrderBy(m => m.Rank)  //These are ordered by rank
													.ThenBy(m => m.DisplayName)  //Then display name, which should get those items without a rank
														.ToList();

			SortedStatItems.ClearWithAddRange(sortedItemList);
		}


		/// <summary>
		/// Favorites are rebuilt from the row ranks, while glance and stat each reuse their own
		/// current order once they are filled.
		/// </summary>
		public void RefreshSortingItems()
		{
			RefreshSortedFavoriteItems();
			RefreshSortedGlanceItems();
			RefreshSortedStatItems();
		}

		#endregion

		#region Behaviors
		public RelayCommand SaveCommand => new RelayCommand(() =>
		{
			Save();
		});
		/// <summary>
		/// SaveSorting must run first, because it copies the favorites ranks onto the rows that
		/// SaveFavorites reads.
		/// </summary>
		public async Task Save()
		{
			SaveSorting();

			SaveFavorites();

			var appSettings = GlobalSettings.AppSettings;
			// Demo onboarding builds demo data from the favorites just saved. Normal onboarding
			// with a family owner moves on to the first-activity page. Otherwise the page simply
			// goes back.
			if (GlobalSettings.IsDemoVersionOnboarding)
			{
				GlobalSettings.IsDemoVersionOnboarding = false;
				await _locator.ConfigureDemoViewModel.ConfigureDemoData(appSettings.FavoriteMenuItemParts);
				await _navigationService.NavigateToAsync(GlobalConstants.Pages.MainPage).ConfigureAwait(false);
			}
			else if (GlobalSettings.IsOnboarding && appSettings.OwnerOfFamily != null)
			{
				await _navigationService.NavigateToAsync(GlobalConstants.Pages.Settings.StartUp.SelectFirstActivityPage);
				// Onboarding ends here: the next MainPage is the plain one.
				GlobalSettings.IsOnboarding = false;

				//see if the other kids need the same menu items
				var children = appSettings.OwnerOfFamily.Children;
				// With more than one child, every child other than the selected one is given the
				// same favorites list.
				if (children.Count > 1)
				{
					foreach (var child in children
						.Where(c => c?.ChildId != appSettings.SelectedChild.ChildId)
						.ToList())
					{
						appSettings.SaveFavoriteMenuItemPartsForChild(child, GlobalSettings.AppSettings.FavoriteMenuItemParts);
					}
				}
			}
			else
			{
				await _navigationService.GoBack();
			}
		}

		private void SaveFavorites()
		{
			// Taken in the alphabetical row order; each item's rank has already been set by
			// SaveSorting.
			var selectedFavoriteItems = SelectableMenuItems
				.Where(item => item.IsSelected)
				.Select(i => i.MenuItem)
				.ToList();

			if (GlobalSettings.IsOnboarding)
			{
				if (selectedFavoriteItems.Any(i => i.MenuItemId == ApplicationSettings.ValidMenuItems.BottleFeeding))
				{
					if (selectedFavoriteItems.All(i => i.MenuItemId != ApplicationSettings.ValidMenuItems.BottleFeeding))
					{
						var formula = SelectableMenuItems.FirstOrDefault(m => m.MenuItem.MenuItemId == ApplicationSettings.ValidMenuItems.BottleFeeding);
						if (formula != null)
						{
							selectedFavoriteItems.Add(formula.MenuItem);
						}
					}
				}
			}

			// Only id and rank are stored for each favorite.
			GlobalSettings.AppSettings.FavoriteMenuItemParts = selectedFavoriteItems
				.Select(item => new MenuItemPart
								{
									MenuItemId = item.MenuItemId,
									Rank = item.Rank
								})
				.ToList();

			// The analytics event lists the saved items joined with "|".
			GlobalServices.Analytics.TrackEventDuringOnboarding("SavingFavorites", new Dictionary<string, string> { { "SelectedItems", string.Join("|", selectedFavoriteItems) } });
		}

		private void SaveSorting()
		{
			//Daily activity sorting
			foreach (var sortedFavoriteItem in SortedFavoriteItems)
			{
				var fItem = SelectableMenuItems.FirstOrDefault(m => m.MenuItem.MenuItemId == sortedFavoriteItem.MenuItemId);
				if (fItem != null)
				{
					fItem.MenuItem.Rank = sortedFavoriteItem.Rank;
				}
			}

			//Glance sorting
			if (SortedGlanceItems.Count > 0)
			{
				GlobalSettings.AppSettings.GlanceSortingMenuItemParts = SortedGlanceItems.Select(m => new MenuItemPart
				{
					MenuItemId = m.MenuItemId,
					Rank = m.Rank
				}).ToList();
			}

			//Stat sorting
			if (SortedStatItems.Count > 0)
			{
				GlobalSettings.AppSettings.StatsSortingMenuItemParts = SortedStatItems.Select(m => new MenuItemPart
				{
					MenuItemId = m.MenuItemId,
					Rank = m.Rank
				}).ToList();
			}
		}

		/// <summary>
		/// After a drag, gives the active list ranks 1 to n in its current display order; for
		/// example, three items become 1, 2 and 3. Unknown changes nothing.
		/// </summary>
		public void SortItemDropped()
		{
			var selectedTab = SelectedMainPageTab;
			switch (selectedTab)
			{
				case MainPageTabTypeEnum.Favorites:
					for (int i = 0; i < SortedFavoriteItems.Count; i++)
					{
						SortedFavoriteItems[i].Rank = i + 1;
					}
					break;
				case MainPageTabTypeEnum.Glance:
					for (int i = 0; i < SortedGlanceItems.Count; i++)
					{
						SortedGlanceItems[i].Rank = i + 1;
					}
					break;
				case MainPageTabTypeEnum.StatSummary:
					for (int i = 0; i < SortedStatItems.Count; i++)
					{
						SortedStatItems[i].Rank = i + 1;
					}
					break;
				case MainPageTabTypeEnum.Unknown:
				default:
					break;
			}
		}
		#endregion
	}
}
