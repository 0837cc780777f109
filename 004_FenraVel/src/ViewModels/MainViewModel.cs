/*
 * Backs the main screen. It builds the favorites list from the app settings' favorite parts and
 * splits it into two alternating columns. It also builds the main navigation menu, shows the
 * selected child's age, and marks favorites that have a running timer or need an upgrade. The
 * constructor loads favorites first, then subscribes to app-settings and in-process-activity
 * changes. It also starts a background purchase-level check and registers for paid-status and
 * link-invite messages. Add-on flags set on the dispatcher can remove the Upgrade entry from the
 * cached main menu, and each change to FavoriteMenuItems rebuilds or extends the Even/Odd columns.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using GalaSoft.MvvmLight.Messaging;
using FenraVel.Common.Helpers;
using FenraVel.Common.PCL.Common.Helpers;
using FenraVel.Common.PCL.Contracts.Services.Marketplace;
using FenraVel.Common.PCL.Models.Setting.Sharing;
using FenraVel.Common.PCL.ViewModels;
using FenraVel.Common.PCL.ViewModels.Messages;
using FenraVel.Common.Services;
using FenraVel.Contracts.Models.Activity;
using FenraVel.Contracts.Services.Navigation;
using FenraVel.Contracts.Services.Stores.ApplicationSettings;
using FenraVel.Models.Base;
using FenraVel.Resx.Shared;
using FenraVel.ViewModels.Base;
using FenraVel.ViewModels.Messages;
using Resx = FenraVel.Resx;
namespace FenraVel.ViewModels
{
    public class MainViewModel : BrimebexViewModelBase
    {
        /// <summary>
        /// Favorite parts (id plus Rank) read from the app settings on the last
        /// LoadFavoriteMenuItems call; they are replaced on every reload and used as the join
        /// source for FavoriteMenuItems.
        /// </summary>
        public List<Models.Setting.MenuItemPart> CurrentFavoriteItemParts;
        private ObservableCollection<Models.Setting.MenuItem> _favoriteMenuItems;
        private bool _showChildAge;
        private string _childAgeAsString;
        private ObservableCollection<Models.Setting.MenuItem> _mainMenu_MenuItems;
        /// <summary>
        /// The odd and even fields hold the two column halves of FavoriteMenuItems: even takes
        /// positions 0, 2, 4… and odd takes 1, 3, 5…. Both stay null until FavoriteMenuItems is
        /// first assigned.
        /// </summary>
        private ObservableCollection<Models.Setting.MenuItem> _oddFavoriteMenuItems;
        private ObservableCollection<Models.Setting.MenuItem> _evenFavoriteMenuItems;

        /// <summary>
        /// Lazily built by AllMenuItems and kept for the life of this view model.
        /// </summary>
        private List<Models.Setting.MenuItem> _allMenuItems;
        private bool _isAdFree;
        private bool _isHealthEnabled;
        private bool _isBabyCareEnabled;
        private readonly ViewModelLocator _locator;

        public MainViewModel(INavigationService navigationService, ViewModelLocator locator) : base(navigationService)
        {
            _locator = locator;

            // Runs before any subscription, with firstLoad true, so timer flags and upgrade locks
            // are not computed here. Assigning FavoriteMenuItems also creates the Even/Odd
            // collections that FavoriteMenuItemsUpdated relies on.
            LoadFavoriteMenuItems(true);
            GlobalSettings.AppSettings.PropertyChanged += AppSettingsOnPropertyChanged;
            ViewModelLocator.InProcessActivityContainer.PropertyChanged += InProcessActivityContainer_PropertyChanged;
            RefreshChildAge();

            // Started without awaiting; the add-on flags it computes reach the UI through the
            // dispatcher in UpdateAddOnFlags.
            Task.Run(UpdateAddOnFlagsAndNotifyUser).ConfigureAwait(false);
            RegisterMessages();

        }

        /// <summary>
        /// Both handlers are registered with this instance as the recipient.
        /// </summary>
        private void RegisterMessages()
        {
            Messenger.Default.Register<PaidStatusChangedMessage>(this, message =>
                                                                            {
                                                                                // Recomputes the locks at once from the current
                                                                                // AddOnFeatures, then reruns the purchase-level
                                                                                // check in the background so the
                                                                                // IsAdFree/IsHealthEnabled/IsBabyCareEnabled flags
                                                                                // follow.
                                                                                UpdateMenuItemLockStatus(FavoriteMenuItems);
                                                                                Task.Run(UpdateAddOnFlagsAndNotifyUser).ConfigureAwait(false);
                                                                            });
            Messenger.Default.Register<LinkInviteReceivedMessage>(this, message => ProcessLinkInvite(message.LinkInvite));
        }

        /// <summary>
        /// Shows a two-button prompt for a received invite. The invite stays on the locator
        /// whatever the user answers, and only the join answer navigates.
        /// </summary>
        public void ProcessLinkInvite(LinkInvite linkInvite)
        {
            // The join page reads the invite code from the locator.
            _locator.LinkInvite = linkInvite;

            // Message
            // ----------
            // Family [X] is using the app...etc...
            string message = string.Format(FenraVel.Resx.Locale_Main.AcceptLinkInvite_NotificationMessage, linkInvite.OwnerOfFamily);

            GlobalServices.NotificationService.DisplayMessageWithPrompt(FenraVel.Resx.Locale_Main.AcceptLinkInvite_NotificationCaption,
                                                                        message,
                                                                        new[]
                                                                            {
                                                                                FenraVel.Resx.Locale_Main.AccepLinkInvite_Notification_JoinFamily_ButtonLabel,
                                                                                FenraVel.Resx.Shared.Locale_Shared.AppBar_Cancel
                                                                            },
                                                                        response =>
                                                                            {
                                                                                // The answer is matched against the same localized
                                                                                // label used for the button, so Cancel, or any other
                                                                                // response, does nothing.
                                                                                if (response == FenraVel.Resx.Locale_Main.AccepLinkInvite_Notification_JoinFamily_ButtonLabel)
                                                                                {
                                                                                    _navigationService.NavigateToAsync(GlobalConstants.Pages.Settings.Sharing.JoinExistingFamilyPage);
                                                                                }
                                                                            });

        }
        private void InProcessActivityContainer_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only a change notification for exactly this property name refreshes the timer
            // markers; other property changes are ignored.
            if (e.PropertyName == "InProcessActivities")
            {
                UpdateInProcessMenuItems();
            }
        }

        /// <summary>
        /// Recomputes IsTimerRunning on the favorites. It clears every marker, then sets it again
        /// for each in-process activity that belongs to the selected child or family and maps to a
        /// favorite.
        /// </summary>
        private void UpdateInProcessMenuItems()
        {
            try
            {
                //Initialize menu item activity status;
                var menuItems = FavoriteMenuItems;
                if (menuItems == null) return;
                var inProcessActivities = ViewModelLocator.InProcessActivityContainer.InProcessActivities;
                // Snapshots the running items with ToList before changing the flag they were
                // filtered on.
                foreach (var item in menuItems.Where(i => i.IsTimerRunning).ToList())
                {
                            item.IsTimerRunning = false;
                }
                // With no activities in process, every marker stays cleared.
                if ( inProcessActivities.Count == 0) return;
                var app = GlobalSettings.AppSettings;
                // With no selected child, both ids are null, so any activity carrying a non-null
                // child or family id is skipped.
                var currentFamilyId = app.SelectedChild?.FamilyId;
                var currentChildId = app.SelectedChild?.ChildId;
                foreach (var activity in inProcessActivities.ToList()) 
                {
                    ValidMenuItems? menuItemId =null;
                    // A child activity is matched on ChildId and a family activity on FamilyId. An
                    // activity that is neither is not filtered and can still mark a favorite.
                    var childActivity = activity as IChildActivity;
                    if (childActivity!=null)
                    {
                        if (childActivity.ChildId != currentChildId) continue;
                    }
                    else
                    {
                        var familyActivity = activity as IFamilyActivity;
                        if (familyActivity != null && familyActivity.FamilyId != currentFamilyId) continue;
                    }
                    //There is multiple entry points for Diaper Change, Solids, and Medicine.  
                    //We want these multiple entry points to share the same timer, 
                    //so we map the different entry options to a constant (enum) class.
                            //we can always add more constants here.
                    switch (activity.GetType().Name)
                    {
                        // Matching is on the runtime class name, so any type not listed here
                        // leaves menuItemId null and marks nothing.
                        case "BreastFeeding":
                            menuItemId = ValidMenuItems.BreastFeeding;
                            break;
                        case "Sleeping":
                            menuItemId = ValidMenuItems.Sleeping;
                            break;
                        case "Pumping":
                            menuItemId = ValidMenuItems.Pumping;
                            break;
                        case "TummyTime":
                            menuItemId = ValidMenuItems.TummyTime;
                            break;
                        case "Crying":
                            menuItemId = ValidMenuItems.Crying;
                            break;
                        case "Playtime":
                            menuItemId = ValidMenuItems.Playtime;
                            break;
                        case "OralCare":
                            menuItemId = ValidMenuItems.OralCare;
                            break;
                        case "Outdoor":
                            menuItemId = ValidMenuItems.Outdoor;
                            break;
                        case "Reading":
                            menuItemId = ValidMenuItems.Reading;
                            break;
                     }
                    // If no InProcessMenuItem found, then skip this code.
                    if (menuItemId!=null)
                    {
                        // Only the first favorite with this id is marked; an activity whose id is
                        // not among the favorites changes nothing.
                        var menuItem = menuItems.FirstOrDefault(i => i.MenuItemId == menuItemId);
                        if (menuItem != null)
                        {
                            menuItem.IsTimerRunning = true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // When the app goes into the background, it kicks out of the loop ...  throws an exception for no reason
                GlobalServices.Analytics.TrackError(ex, "method", "UpdateInProcessMenuItems", true);
            }
        }


        /// <summary>
        /// Sets ShowUpgradeLock on each given item from the global AddOnFeatures. For example, with
        /// a known effective level and IsHealthEnabled false, a Health item or a Supplement gets a
        /// lock. A BabyCare item stays unlocked while the effective level is still Unknown, even if
        /// baby care is disabled.
        /// </summary>
        public void UpdateMenuItemLockStatus(IList<Models.Setting.MenuItem> menuItems)
        {
            var features = GlobalSettings.AddOnFeatures;
            foreach (var item in menuItems)
            {
                // No lock is ever shown while the effective level is still Unknown, or on an item
                // with no id. Supplements count as Health. Because && binds tighter than ||, the
                // milk-bank check stands on its own as the last alternative.
                item.ShowUpgradeLock =
                    features.EffectivePurchaseLevel != Contracts.Enums.AppPurchaseLevelEnum.Unknown &&
                    item.MenuItemId != ValidMenuItems.Unknown &&
                    (((item.MenuItemType == Models.Enums.MenuItemTypes.Health ||
                       item.MenuItemId == ValidMenuItems.Supplement ||
                       item.MenuItemId == ValidMenuItems.Supplement) &&
                      item.MenuItemId != ValidMenuItems.Unknown && !features.IsHealthEnabled) ||
                     (item.MenuItemType == Models.Enums.MenuItemTypes.BabyCare && !features.IsBabyCareEnabled) ||
                     item.MenuItemId == ValidMenuItems.MilkBank && !features.IsMilkBankEnabled
                    );

            }
        }

        #region // Populated from resources (labels cannot be declared at static level)

        /// <summary>
        /// Built on first read from the locator's full list. Unknown and ManageSharing entries are
        /// dropped, so the favorites join can never produce them.
        /// </summary>
        public List<Models.Setting.MenuItem> AllMenuItems
        {
            get
            {
                if (_allMenuItems == null)
                {
                    _allMenuItems = _locator.GetAllAvailableMenuItems().ToList();
                    _allMenuItems.Remove(m => m.MenuItemId == ValidMenuItems.Unknown || m.MenuItemId == ValidMenuItems.Unknown ||  m.MenuItemId == ValidMenuItems.ManageSharing);
                }
                return _allMenuItems;
            }
        }

        public ObservableCollection<Models.Setting.MenuItem> FavoriteMenuItems
        {
            get { return _favoriteMenuItems; }
            set
            {
                // Assigning the same instance is a no-op, so an existing column split is not
                // rebuilt.
                if (_favoriteMenuItems == value) return;
                if (_favoriteMenuItems!= null)
                    _favoriteMenuItems.CollectionChanged -= FavoriteMenuItemsUpdated;
                // The handler moves from the old collection to the new one. The columns are
                // rebuilt before subscribing, so only later edits to the new collection go through
                // FavoriteMenuItemsUpdated.
                _favoriteMenuItems = value;
                RaisePropertyChanged("FavoriteMenuItems");
                RefreshFavoriteMenuItems();
                if (_favoriteMenuItems != null)
                    _favoriteMenuItems.CollectionChanged += FavoriteMenuItemsUpdated; 
            }
        }

        //Only called when the AppSettings.FavoriteMenuItemParts is changed.
        //Since AppSettings.FavoriteMenuItemParts is only updated from within this class (and only a single element at a time), we don't need to worry about a situation involving:
        //1) when setting FavoriteMenuItems as a whole OR
        //2) when changing multiple favorites (using AddRange)
        private void FavoriteMenuItemsUpdated(object sender, NotifyCollectionChangedEventArgs args)
        {
            //This code is ONLY appropriate if FavoriteMenuItems.CollectionChanged is only updated as a result of adding favorites one at a time);
            if (args.Action == NotifyCollectionChangedAction.Add)
            {
                // Each added item goes to whichever column keeps the split by position. With 3
                // favorites, even holds 2 and odd holds 1, so the next item goes to odd. With 4
                // favorites the counts are equal, so it goes to even.
                foreach (var item in args.NewItems)
                {
                    var newItem = (Models.Setting.MenuItem)item;
                    if (_evenFavoriteMenuItems.Count == _oddFavoriteMenuItems.Count)
                        _evenFavoriteMenuItems.Add(newItem);
                    else
                        _oddFavoriteMenuItems.Add(newItem);
                }
            }
               else
            {
                // Remove, Replace, Move and Reset all rebuild both columns from the full list.
                RefreshFavoriteMenuItems();
            }
        }
        

        public bool ShowChildAge
        {
            get { return _showChildAge; }
            set
            {
                if (value == _showChildAge) return;
                _showChildAge = value;
                RaisePropertyChanged("ShowChildAge");
            }
        }

        public string ChildAgeAsString
        {
            get { return _childAgeAsString; }
            set
            {
                if (value == _childAgeAsString) return;
                _childAgeAsString = value;
                RaisePropertyChanged("ChildAgeAsString");
            }
        }

        /// <summary>
        /// Hides the age when the selected child has no birth date. Otherwise it formats the age
        /// relative to now. SelectedChild is read without a null check, so a selected child must
        /// exist when this runs.
        /// </summary>
        public void RefreshChildAge()
        {
            var app = GlobalSettings.AppSettings;
            var birthDate = app.SelectedChild.BirthDate;
            if (birthDate == null)
            {
                ChildAgeAsString = null;
                ShowChildAge = false;
                return;
            }
            ShowChildAge = true;
            ChildAgeAsString = ((DateTime)birthDate).DateToAge(DateTime.Now, false); 
        }


        /// <summary>
        /// Built once on first read and then reused. Order: the seven fixed sections, the optional
        /// review entry, Settings, the optional Upgrade entry, then Help. Most section actions
        /// clear the matching view model held on the locator.
        /// </summary>
        public ObservableCollection<Models.Setting.MenuItem> MainMenu_MenuItems
        {
            get
            {
                if (_mainMenu_MenuItems == null)
                {
                    _mainMenu_MenuItems = new ObservableCollection<Models.Setting.MenuItem>
                                              {
                                                  new Models.Setting.MenuItem(){DisplayName=Resx.Locale_Main.MainMenuItemLabel_Activities, GoToPage = GlobalConstants.Pages.DailyActivity.DailyActivityMainPage},
                                                  new Models.Setting.MenuItem(){DisplayName=Resx.Locale_Main.MainMenuItemLabel_BabyCare, GoToPage = GlobalConstants.Pages.BabyCare.BabyCareMainPage, MenuItemAction = () => {_locator.BabyCareMainViewModel = null;}},
                                                  new Models.Setting.MenuItem(){DisplayName=Resx.Locale_Main.MainMenuItemLabel_Health, GoToPage = GlobalConstants.Pages.Health.HealthMainPage, MenuItemAction = () => {_locator.HealthMainViewModel = null;}},
                                                  new Models.Setting.MenuItem(){DisplayName=Resx.Locale_Main.SectionLabel_ChartsReports, GoToPage = GlobalConstants.Pages.Reporting.ReportingMainPage, MenuItemAction = () => {_locator.ReportingMainViewModel = null;}},
                                                  new Models.Setting.MenuItem(){DisplayName=Resx.Locale_Main.MainMenuItemLabel_Sharing, GoToPage = GlobalConstants.Pages.Settings.Sharing.ManageSharingPage, MenuItemAction = () => {_locator.ManageSharingViewModel = null;}},
                                                  new Models.Setting.MenuItem(){DisplayName=Resx.Locale_Main.MainMenuItemLabel_Tools, GoToPage = GlobalConstants.Pages.Settings.Tools.ToolsMainPage, MenuItemAction = () => {_locator.ToolsMainViewModel = null;}},
                                                  new Models.Setting.MenuItem(){DisplayName=Resx.Locale_Main.MainMenu_MarketingMessages, GoToPage = GlobalConstants.Pages.Settings.Marketing.MarketingMessagesPage, MenuItemAction = () => {_locator.MarketingMessagesViewModel = null;}},

                                              };
                    if (!GlobalSettings.IsDemoVersion)
                    {
                        // Shown only when the account creation time plus seven days is before
                        // today's midnight. An account created at any time on day D therefore sees
                        // the entry from day D+8 onward.
                        if (GlobalSettings.AppSettings.UserAccount.CreatedOn.AddDays(7) < DateTime.Today)
                        {
                            // Only show the review prompt after a week.
                            _mainMenu_MenuItems.Add(
                                new Models.Setting.MenuItem()
                                {
                                    DisplayName = Resx.Settings.Main.Locale_MainSettings.About_ReviewApp_Label,
                                    MenuItemAction = () =>
                                                     {
                                                         // Marks the account as reviewed and saves it. The
                                                         // entry stays in this cached list until the menu is
                                                         // rebuilt.
                                                         GlobalServices.MarketplaceService.ReviewApp();
                                                         GlobalSettings.AppSettings.UserAccount.IsAppReviewed = true;
                                                         GlobalSettings.AppSettings
                                                                       .SaveUserAccount();
                                                     }
                                });
                        }
                    }
                    _mainMenu_MenuItems.Add(new Models.Setting.MenuItem() { DisplayName = Resx.Locale_Main.MainMenuItemLabel_Settings, GoToPage = GlobalConstants.Pages.Settings.Main.MainSettingsPage });

                    // Decided once, when the menu is built. Later purchases remove the entry
                    // through RefreshPurchaseMenuItems, which finds it by this display name.
                    if (!GlobalSettings.IsDemoVersion && !PurchasedAllAvailableProducts)
                        _mainMenu_MenuItems.Add(new Models.Setting.MenuItem() { DisplayName = Resx.Locale_Main.MainMenuItemLabel_Upgrade, GoToPage = GlobalConstants.Pages.ProductUpgradeOptionsPage, MenuItemAction = () => { _locator.PurchaseAddOnsViewModel = null;} });

                    _mainMenu_MenuItems.Add(new Models.Setting.MenuItem() { DisplayName = Resx.Locale_Main.MainMenuItemLabel_Help, GoToPage = GlobalConstants.Pages.Settings.Help.HelpMainPage});
                }
                return _mainMenu_MenuItems;
            }
        }

        /// <summary>
        /// Replaced as a whole by RefreshFavoriteMenuItems, and appended to directly by
        /// FavoriteMenuItemsUpdated; the setter only notifies on a new instance.
        /// </summary>
        public ObservableCollection<Models.Setting.MenuItem> OddFavoriteMenuItems
        {
            get { return _oddFavoriteMenuItems; }
            set
            {
                if (value == _oddFavoriteMenuItems) return;
                _oddFavoriteMenuItems = value;
                RaisePropertyChanged("OddFavoriteMenuItems");
            }
        }

        public ObservableCollection<Models.Setting.MenuItem> EvenFavoriteMenuItems
        {
            get { return _evenFavoriteMenuItems; }
            set
            {
                if (value == _evenFavoriteMenuItems) return;
                _evenFavoriteMenuItems = value;
                RaisePropertyChanged("EvenFavoriteMenuItems");
            }
        }

        #endregion


        #region //methods 

        /// <summary>
        /// Rebuilds both columns into new collections, so bindings see the property change rather
        /// than item edits. With 5 favorites, even gets positions 0, 2, 4 and odd gets 1, 3.
        /// </summary>
        private void RefreshFavoriteMenuItems()
        {
            var odd = new ObservableCollection<Models.Setting.MenuItem>();
            var even = new ObservableCollection<Models.Setting.MenuItem>();
            for (int index = 0; index < FavoriteMenuItems.Count; index++)
            {
                if (index % 2 == 0)
                {
                    even.Add(FavoriteMenuItems[index]);
                }
                else
                {
                    odd.Add(FavoriteMenuItems[index]);
                }

            }
            EvenFavoriteMenuItems = even;
            OddFavoriteMenuItems = odd;
        }
        #endregion

        /// <summary>
        /// Rebuilds favorites from the settings' parts. The join drops parts whose id is not in
        /// AllMenuItems. Results are ordered by the favorite's Rank and then by the menu item's own
        /// Rank. Two parts with the same id produce two entries.
        /// </summary>
        public void LoadFavoriteMenuItems(bool firstLoad = false)
        {
            // Setting value will trigger property changed and recalculation of list
            CurrentFavoriteItemParts = GlobalSettings.AppSettings.FavoriteMenuItemParts;
            FavoriteMenuItems = AllMenuItems.Join(CurrentFavoriteItemParts, all => all.MenuItemId, fav => fav.MenuItemId, (all, fav) => new { all,fav})
                                            .OrderBy(a=>a.fav.Rank).ThenBy( a=> a.all.Rank).Select(a=>a.all).ToObservableCollection();
            //Add the "Favorites Manager" page
            FavoriteMenuItems.Add(new Models.Setting.MenuItem()
                                      {
                                          DisplayName = Resx.Settings.MenuItems.Locale_MenuItems.Favorite_Add_Remove_Favorites,
                                          GoToPage = GlobalConstants.Pages.SelectFavoriteMenuItemsPage,
                                          DisplayImage = GlobalConstants.IconPaths.Favorites,
                                          ShowDisplayImage = true,
                                          MenuItemId = ValidMenuItems.Favorites,
                                          MenuItemAction= () => {_locator.SelectFavoriteMenuItemsViewModel = null;},
                                          Rank = 999
                                      });
            
            // On later loads the new items get their timer markers and locks at once; the first
            // load in the constructor skips both.
            if (!firstLoad)
            {
                UpdateInProcessMenuItems();
                UpdateMenuItemLockStatus(FavoriteMenuItems);
            }
        }

        /// <summary>
        /// Reacts to three app-setting property names and ignores all others.
        /// </summary>
        private void AppSettingsOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "FavoriteMenuItemParts":
                    // A favorites change replaces the whole list, which also rebuilds both
                    // columns.
                    LoadFavoriteMenuItems();
                    break;
                case "SelectedFamily":
                    // A family or child change only signals that the list of other children must
                    // be read again; the list is recomputed on each read.
                    RaisePropertyChanged("NonSelectedChildrenInFamily");
                    break;
                case "SelectedChild":
                    RaisePropertyChanged("NonSelectedChildrenInFamily");
                    //if the selected child changes, update the age
                    RefreshChildAge();
                    break;
            }
        }

        /// <summary>
        /// Active children of the selected family other than the selected child. It is computed
        /// fresh on every get and needs both a selected family and a selected child.
        /// </summary>
        public List<Models.Setting.Child> NonSelectedChildrenInFamily
        {
            get
            {
                return GlobalSettings.AppSettings.SelectedFamily.Children.Where(c => c.ChildId != GlobalSettings.AppSettings.SelectedChild.ChildId && c.IsInactive == false).ToList();
            }
        }
        /// <summary>
        /// Detaches the AppSettings handler added in the constructor.
        /// </summary>
        public override void Cleanup()
        {
            GlobalSettings.AppSettings.PropertyChanged -= AppSettingsOnPropertyChanged;
        }

        /// <summary>
        /// Only a change to true triggers RefreshPurchaseMenuItems; turning the flag off does not
        /// bring the Upgrade entry back.
        /// </summary>
        public bool IsAdFree
        {
            get { return _isAdFree; }
            private set
            {
                if (_isAdFree == value) return;
                _isAdFree = value;
                RaisePropertyChanged("IsAdFree");
                if(value)
                    RefreshPurchaseMenuItems();
            }
        }

        /// <summary>
        /// Same pattern as IsAdFree: notifies on change and, when it becomes true, may remove the
        /// Upgrade entry.
        /// </summary>
        public bool IsHealthEnabled
        {
            get { return _isHealthEnabled; }
            private set
            {
                if (_isHealthEnabled == value) return;
                _isHealthEnabled = value;
                RaisePropertyChanged("IsHealthEnabled");
                if (value)
                    RefreshPurchaseMenuItems();
            }
        }
       
        /// <summary>
        /// Unlike the other two flags, this setter is public, but it follows the same
        /// notify-and-refresh rule.
        /// </summary>
        public bool IsBabyCareEnabled
        {
            get { return _isBabyCareEnabled; }
            set
            {
                if (value == _isBabyCareEnabled) return;
                _isBabyCareEnabled = value;
                RaisePropertyChanged("IsBabyCareEnabled");
                if (value)
                    RefreshPurchaseMenuItems();
            }
        }

        /// <summary>
        /// Remove all the purchase reminders once we detect they have been purchased.  
        /// I don't want to make the menu dynamic to keep things simpler.
        /// </summary>
        private async Task RefreshPurchaseMenuItems()
        {
            // While a trial reports an active level other than Unknown, the method returns and
            // leaves the Upgrade entry in place. If resolving the service or querying the trial
            // throws, it goes on to the purchase check.
            try
            {
                var containerLocator = ViewModelLocator.ContainerLocator;
                var trialService = containerLocator.Container.Resolve<ITrialService>();
                var trialStatus = await trialService.GetActiveTrialPurchaseLevel();
                if (trialStatus != Contracts.Enums.AppPurchaseLevelEnum.Unknown)
                    return;
            }
            catch (Exception) 
            {
               
            }
            // Acts only on a menu that has already been built. A menu built later already leaves
            // Upgrade out through the same check.
            if (PurchasedAllAvailableProducts && _mainMenu_MenuItems != null)
            {
                var purchaseMenuItem =
                    _mainMenu_MenuItems.FirstOrDefault(m => m?.DisplayName == Resx.Locale_Main.MainMenuItemLabel_Upgrade);
                if (purchaseMenuItem != null)
                {
                    _mainMenu_MenuItems.Remove(purchaseMenuItem);
                }
            }
        }

        /// <summary>
        /// Static and based on ActualPurchaseLevel, not on the effective level, so a level set only
        /// by device info does not count here.
        /// </summary>
        public static bool PurchasedAllAvailableProducts
        {
            get
            {
                var purchaseLevel = GlobalSettings.AddOnFeatures.ActualPurchaseLevel;
                // Because && binds tighter than ||, this is true when the level has Pro, or Pro
                // Family, or all six single add-ons.
                return purchaseLevel.Has(Contracts.Enums.AppPurchaseLevelEnum.IAPPro) ||
                       purchaseLevel.Has(Contracts.Enums.AppPurchaseLevelEnum.ProFamily) || 
                       purchaseLevel.Has(Contracts.Enums.AppPurchaseLevelEnum.Health) && 
                           purchaseLevel.Has(Contracts.Enums.AppPurchaseLevelEnum.BabyCare) &&
                           purchaseLevel.Has(Contracts.Enums.AppPurchaseLevelEnum.AllStats) &&
                           purchaseLevel.Has(Contracts.Enums.AppPurchaseLevelEnum.Export) &&
                           purchaseLevel.Has(Contracts.Enums.AppPurchaseLevelEnum.MilkBank) &&
                       purchaseLevel.Has(Contracts.Enums.AppPurchaseLevelEnum.AdFree);
            }
        }


        /// <summary>
        /// Runs on a background task, at construction and after each paid-status message. It
        /// reconciles the add-on purchase level with the one stored in the device info, refreshes
        /// the UI flags, and saves and syncs the level when it has changed.
        /// </summary>
        private async Task UpdateAddOnFlagsAndNotifyUser()
        {
            // Each time the app is opened, ensure the active purchase level is at least as good as the permanent one
            var addOnPurchaseLevel = GlobalSettings.AddOnFeatures.ActualPurchaseLevel;
            // Read before any change is made, so the comparisons below use the values as they were
            // on entry.
            var deviceInfoExpectedPurchaseLevel = GlobalSettings.AppSettings.DeviceInfo.AppPurchaseLevel;

            // If the add-ons report Unknown but the device info holds a better level, that stored
            // level becomes the effective one. A stored Unknown is ignored.
            if (addOnPurchaseLevel == Contracts.Enums.AppPurchaseLevelEnum.Unknown && deviceInfoExpectedPurchaseLevel != Contracts.Enums.AppPurchaseLevelEnum.Unknown && deviceInfoExpectedPurchaseLevel != Contracts.Enums.AppPurchaseLevelEnum.Unknown)
                GlobalSettings.AddOnFeatures.EffectivePurchaseLevel = deviceInfoExpectedPurchaseLevel;

            //ensure UI elements are in sync with AddOns flags
            UpdateAddOnFlags();

            // Test runs, demo builds and design mode stop here, after the flags are refreshed but
            // before anything is saved or synced.
            if (FenraVel.Common.PCL.ViewModels.TestBootStrapper.IsRunningTest || GlobalSettings.IsDemoVersion || IsInDesignMode) return;
            // A known add-on level that differs from the stored one replaces it. For example,
            // stored Unknown with actual Health stores Health and syncs it. An actual level of
            // Unknown never overwrites the stored value.
            if (addOnPurchaseLevel != Contracts.Enums.AppPurchaseLevelEnum.Unknown && deviceInfoExpectedPurchaseLevel != addOnPurchaseLevel)
            {
                GlobalSettings.AppSettings.DeviceInfo.AppPurchaseLevel = addOnPurchaseLevel;
                GlobalSettings.AppSettings.SaveDeviceInfo();
                // Awaited after the local save, so the stored device info already holds the new
                // level when the sync runs.
                await ViewModelLocator.SyncDeviceInfoAsync().ConfigureAwait(false);
            }
        }


        /// <summary>
        /// Marshals the flag updates onto the dispatcher, because callers run on a background task
        /// and the setters raise PropertyChanged. Each flag that turns true starts its own
        /// RefreshPurchaseMenuItems.
        /// </summary>
        private void UpdateAddOnFlags()
        {
            GlobalServices.DispatcherService.BeginInvoke(
                () =>
                    {
                        IsAdFree = GlobalSettings.AddOnFeatures.IsAdFree;
                        IsHealthEnabled = GlobalSettings.AddOnFeatures.IsHealthEnabled;
                        IsBabyCareEnabled = GlobalSettings.AddOnFeatures.IsBabyCareEnabled;
                    });
        }

    }

}
