/*
 * Hosts an activity's maintenance screen as tabs: an Add New tab holding a newly created input
 * panel, an optional middle tab inserted second, and a history tab whose list is built only when
 * first selected. PostInit must run after BindingContext (an IActivityViewModel) and the type
 * properties are set, because it reads the access level, creates the input panel and adds the
 * middle tab. Each tab change goes through OnCurrentPageChanged, which builds pending tab content
 * and refreshes the keep-screen-on flag. Selecting a history row pushes a separate view/edit page.
 * Appearing and disappearing register and remove messenger handlers, swap the save button
 * according to add-on status, and set or clear the screen flag.
 */
using System;
using System.Threading.Tasks;
using System.Collections.Generic;
using Xamarin.Forms;
using GalaSoft.MvvmLight.Messaging;
using FenraVel.Common;
using FenraVel.ViewModels.Base;
using FenraVel.ViewModels.Base.Interfaces;
using FenraVel.ViewModels.Messages;
using DalbeTro.Common;
using DalbeTro.Common.CustomControls.Buttons;
using DalbeTro.Common.Resources.GroupingDescriptors;
using DalbeTro.ThemeResources;
using FenraVel.Common.PCL.Models.Enums.Setting.Sharing;
using FenraVel.Common.Services;
using DalbeTro.Common.CustomControls;
using DalbeTro.Common.CustomControls.Base;
using FenraVel.Common.PCL.Contracts.Services.Notification;
using FenraVel.Resx.Shared;
using FenraVel.Resx.Shared.Activity;
using FenraVel.Contracts.Models.Activity;
using iOS = Xamarin.Forms.PlatformConfiguration.iOS;
using iOSSpecific = Xamarin.Forms.PlatformConfiguration.iOSSpecific;

namespace DalbeTro.Pages.Base
{
	public partial class ActivityMaintenancePage : cTabbedPage
	{
		/// <summary>
		/// Read only when the history list is built, so a template set after the history tab was
		/// first shown does not reach the list.
		/// </summary>
		public static readonly BindableProperty HistoryItemTemplateProperty = BindableProperty.Create("HistoryItemTemplate", typeof(DataTemplate),
			typeof(ActivityMaintenancePage));
	
    	/// <summary>
    	/// Setting this moves CurrentPage to the child at that index; with three children, an index
    	/// of 3 or more is ignored.
    	/// </summary>
    	public static readonly BindableProperty SelectedPageIndexProperty = BindableProperty.Create("SelectedPageIndex", typeof(int), typeof(ActivityMaintenancePage), 0,
    						propertyChanged: SelectedPageIndexChanged);
    
        /// <summary>
        /// Stays null unless PostInit finds MiddleTabType set; its content is created on first
        /// selection.
        /// </summary>
        private cBasePage _middleTab;

        /// <summary>
        /// True while the save button shows the learn-more prompt, so RefreshPaidStatus knows to
        /// restore the save binding once the add-on becomes enabled.
        /// </summary>
        private bool _saveNewActivityDisabled;

		/// <summary>
		/// Read by RefreshPaidStatus before its first await, so the automatic upgrade prompt only
		/// happens during the first OnAppearing.
		/// </summary>
		private bool _isFirstAppearing = true;

		/// <summary>
		/// Copied into the label only when the history tab is built, so ConfigureHistoryTab must
		/// change it before then.
		/// </summary>
		private string _noHistoryMessage = Locale_Activity.NoHistory_Message;

        private bool _isHistoryGroupingEnabled = true;
        
        /// <summary>
        /// When true, the screen is kept on while the Add New tab is current.
        /// </summary>
        protected bool IsKeepScreenOnSettingEnabled;
        
        /// <summary>
        /// Records whether this page turned the device flag on, so it only turns off a flag it set.
        /// </summary>
        private bool _keepScreenOnFeatureCurrentlyEnabled;
        
        private bool _historyPageCreated;

		private ActivityHistoryItem _selectedHistoryItem;

		protected ActivityAccessLevelEnum ActivityAccessLevel { get; private set; }
		
		/// <summary>
		/// An Unknown level is treated like NoAccess; OnAppearing then shows a prompt and pops the
		/// page.
		/// </summary>
		protected bool CanViewPage => ActivityAccessLevel != ActivityAccessLevelEnum.NoAccess && ActivityAccessLevel != ActivityAccessLevelEnum.Unknown;
		
		public Type InputPanelType { get; set; }

        public Type MiddleTabType { get; set; }

        public string MiddleTabTitle { get; set; }

        public String MiddleTabIcon { get; set; }
        
        public bool ShowCancelToolBarItem { get; set; }

        public View ActivityPanelContent { get; set; }

        public DataTemplate HistoryItemTemplate
	    {
            get { return (DataTemplate)GetValue(HistoryItemTemplateProperty); }
            set { SetValue(HistoryItemTemplateProperty, value); }
        }
        
        public int SelectedPageIndex
                    {
                        get { return (int)GetValue(SelectedPageIndexProperty); }
                        set { SetValue(SelectedPageIndexProperty, value); }
                    }
        
            private static void SelectedPageIndexChanged(BindableObject bindable, object oldValue, object newValue)
            {
            	if (oldValue == newValue)
            	{
            		return;
            	}
            
                var view = bindable as ActivityMaintenancePage;
                if (view == null)
                {
                    return;
                }
            
                var selectedPageIndex= (int)newValue;
                if ( selectedPageIndex > view.Children.Count - 1)
                {
                    return;
                }
                
                view.CurrentPage = view.Children[selectedPageIndex];
            }
        
        
        public ActivityHistoryItem SelectedHistoryItem
		{
			get
			{
				return _selectedHistoryItem;
			}
			set
			{
				// The field is reset to null after every selection, so tapping the same row again
				// still passes this check and reopens it.
				if (_selectedHistoryItem == value)
				{
					return;
				}
			
				_selectedHistoryItem = value;
			
				if (value != null)
				{	
					// Clearing the field and raising the change makes the list's two-way binding
					// deselect the row.
					_selectedHistoryItem = null;
			
					OnPropertyChanged("SelectedHistoryItem");
			
					EditActivity(value.Activity);
				}
			}
		}
        
        void EditActivity(IActivity activity)
		{
			// Assumes BindingContext is an IActivityViewModel; the view model must accept the
			// activity before anything is pushed.
			var vm = this.BindingContext as IActivityViewModel;
			
			// When the activity type hasn't been initialised, the view model is not correctly set up to view and edit the activity, so just return
			if (!vm.SetViewEditActivity(activity))
			{
                return;
            }

			PushViewEditActivity(Navigation, vm, InputPanelType, this.Title);

			GlobalServices.Analytics.TrackEventDuringOnboarding("EditHistoryItem", new Dictionary<string, string>()
			{
				{ "Activity", vm.TypeOfActivity.Name }
			});
		}

        /// <summary>
        /// Pushes the page that views and edits the entry the view model has taken (SetViewEditActivity):
        /// the kind's input panel with a Delete item, popped on CloseViewEditActivity. An activity page's
        /// history row and a Daily Journal card open their entry through it.
        /// </summary>
        internal static void PushViewEditActivity(INavigation navigation, IActivityViewModel vm, Type inputPanelType, string title)
		{
			var viewEdit = new ViewEditActivityView()
			{
				InputPanelType = inputPanelType,
				BindingContext = vm
			};
			
			// PostInit runs after InputPanelType and BindingContext are assigned, because it
			// depends on both.
			viewEdit.PostInit();
		
			var deleteActivity = new ToolbarItem();
			deleteActivity.Text = Locale_Activity.Delete_Activity_ButtonLabel;
			deleteActivity.SetBinding(MenuItem.CommandProperty, new Binding("DeleteExistingActivityCommand", source: vm));
			
			// Off iOS the Delete item goes into the secondary (overflow) toolbar area.
			if (Device.RuntimePlatform != Device.iOS)
			{
			    deleteActivity.Order = ToolbarItemOrder.Secondary;
			}
			
			Page editActivityPage = new cBasePage()
			{
				Content = viewEdit,
				Title = Locale_Activity.ViewEdit_Header_Label
			};

			editActivityPage.ToolbarItems.Add(deleteActivity);
			
			editActivityPage.Padding = new Thickness(0);
			
			// On Android, the page is navigated to within the tabbed page
			if (Device.RuntimePlatform == Device.Android)
			{
				// The wrapper shows the calling page's title.
				var tabbedPage = new cTabbedPage
				{
					Title = title
				};
				
				tabbedPage.Children.Add(editActivityPage);
				
				editActivityPage = tabbedPage;
			}
			
			// The handler is registered on each appearance; on "CloseViewEditActivity" it
			// unregisters and pops only when a page lies beneath, so the root is never popped.
			editActivityPage.Appearing += (sender, args) =>
			{
				Messenger.Default.Register<string>(editActivityPage, async message =>
				{
					if (message == "CloseViewEditActivity")
					{
						Messenger.Default.Unregister(editActivityPage);
						
						if (navigation.NavigationStack.Count > 1)
						{
							await navigation.PopAsync();
						}
					}
				});
			};
			
			// Disappearing also fires when another page covers this one, so the next Appearing
			// registers again. The view model is asked to reload the edited entry in its history.
			editActivityPage.Disappearing += (sender, args) =>
			{
				Messenger.Default.Unregister(editActivityPage);
				vm.RemoveAndReloadActivityInHistory();
			};
			
			// Not awaited; the caller continues while navigation runs.
			navigation.PushAsync(editActivityPage);
		}
        
        public Command NavigateToAddNewFromHistoryButtonCommand
		{
			get
			{
				// Switching tabs raises OnCurrentPageChanged, which turns the keep-screen-on flag
				// on when enabled.
				return new Command(() => { CurrentPage = AddNewPage; });
			}
		}

        /// <summary>
        /// Outside the designer PostInit is not called here; the creator must call it once
        /// BindingContext and the type properties are set.
        /// </summary>
        public ActivityMaintenancePage()
        {
            InitializeComponent();
            // Pages pushed over this one show an empty back-button title.
            NavigationPage.SetBackButtonTitle(this, "");

            if (DesignerProperties.IsInDesignTool)
            {
                // Returning false makes the timer fire once.
                Device.StartTimer(TimeSpan.FromSeconds(1), () =>
                {
                    PostInit();
                    return false;
                });
            }
        }
        
        public void PostInit()
	    {
            // Do the check here, as this check will fail in the constructor, as it requires the activity type to set up, which has not been initialized in the constructor
            ActivityAccessLevel = GlobalServices.SecurityAccessService.GetAccessLevelForActivityTypeCurrentFamilyAndUser((BindingContext as IActivityViewModel).TypeOfActivity);
            
            // Activator.CreateInstance throws if InputPanelType is null.
            CreateAddNewInputPanel();

            if (ShowCancelToolBarItem)
            {
                ShowCancelToolBarItemOnAddNewTab();
            }
            
            if (MiddleTabType != null)
            {
                _middleTab = new cBasePage
                {
                    Title = MiddleTabTitle,
    				Padding = new Thickness(0)
                };

                // The tab icon is set only on iOS.
                if (Device.RuntimePlatform == Device.iOS)
                {
                    _middleTab.Icon = MiddleTabIcon;
                }

                // Index 1 places the middle tab second, right after the first tab.
                Children.Insert(1, _middleTab);
            }
            
            var vm = this.BindingContext as IActivityViewModel;
            // Changing CurrentPage builds the history list through OnCurrentPageChanged.
            if (vm.DisplayHistoryOnLoad)
            {
                NavigateToHistoryTab();
            }
            
            vm.InitComplete();
	    }
	    
        /// <summary>
        /// Call before the history tab is first shown, since the message and grouping choice are
        /// read only when it is built. Grouping can only be switched off; passing true leaves an
        /// earlier false unchanged.
        /// </summary>
        protected void ConfigureHistoryTab(string tabName = null, string noHistoryMessage = null, bool isGroupingEnabled = true)
		{
			if (tabName != null)
			{
				historyPage.Title = tabName;
			}
			
			if (noHistoryMessage != null)
			{
				_noHistoryMessage = noHistoryMessage;
			}
			
			if (!isGroupingEnabled)
			{
				_isHistoryGroupingEnabled = false;
			}
		}
        
        protected void NavigateToHistoryTab()
		{
			this.CurrentPage = historyPage;
		}
        
        /// <summary>
        /// Tabs other than Add New, history and middle are logged with an empty tab name.
        /// </summary>
        protected override void OnCurrentPageChanged()
		{
			base.OnCurrentPageChanged();
	
			CreatePages();
			
			RefreshKeepScreenOnFeature();
			
			var currentTab = string.Empty;
			
			if (this.CurrentPage == this.AddNewPage)
			{
				currentTab = "AddNewPage";
			}
			else if (this.CurrentPage == this.historyPage)
			{
				currentTab = "HistoryPage";
			}
			else if (this.CurrentPage == this._middleTab)
			{
				currentTab = "MiddlePage";
			}
			
			var vm = (this.BindingContext as IActivityViewModel);
			if (vm != null)
			{
			    GlobalServices.Analytics.TrackEventDuringOnboarding("NavigatingToTab", new Dictionary<string, string>()
			    {
			    	{ "Activity", vm.TypeOfActivity.Name },
			    	{ "Tab", currentTab }
			    });
			}
		}
        
        private void CreatePages()
		{
			// CurrentPage can be null before any child is current.
			if (this.CurrentPage == null)
			{
				return;
			}
			
			if (this.CurrentPage == this.historyPage)
			{
				CreateHistoryPage();
			}
			else if (this.CurrentPage == this._middleTab)
			{
				CreateMiddleTab();
			}
		}
        
        private void CreateMiddleTab()
		{
			if (_middleTab.Content == null)
			{
				// Requires MiddleTabType to have a public parameterless constructor and derive
				// from View.
				_middleTab.Content = (View)Activator.CreateInstance(MiddleTabType);
			}
		}
        
        /// <summary>
        /// Builds the history tab once. Its bindings resolve against the view model inherited from
        /// the page, while the selected item binds to this page so a tap reaches
        /// SelectedHistoryItem.
        /// </summary>
        private void CreateHistoryPage()
	    {
	    	if (_historyPageCreated)
            {
            	return;
            }
         
	    	var busyIndicator = new ActivityIndicator
	    	{
	    		HorizontalOptions = LayoutOptions.Center,
				VerticalOptions = LayoutOptions.Center
	    	};
	    	
			// The spinner both runs and shows only while the view model reports history loading.
			busyIndicator.SetBinding(ActivityIndicator.IsRunningProperty, "IsBusyHistory");
			busyIndicator.SetBinding(IsVisibleProperty, "IsBusyHistory");
	    	
	        var noHistoryMessage = new cLabel()
	        {
	            Text = _noHistoryMessage,
	            HorizontalOptions = LayoutOptions.Center,
				VerticalOptions = LayoutOptions.Center
	        };
	        
			// The label and the Add New button share one flag, so both appear only when there is
			// nothing to list.
			noHistoryMessage.SetBinding(IsVisibleProperty, "DisplayNoItemsFoundMessage");
	
	        var addNewButton = new ButtonPrimary()
	        {
	            Text = Locale_Activity.AddNew_Header_Label,
	            Command = NavigateToAddNewFromHistoryButtonCommand,
	            Margin = Constants.PageHorizontalAndBottomPadding
	        };
	        
			addNewButton.SetBinding(IsVisibleProperty, "DisplayNoItemsFoundMessage");
	
	        var historyList = new cListView()
	        {
	            HasUnevenRows = true,
				StyleId = "HistoryList",
				BackgroundColor = Color.Transparent,
				SeparatorVisibility = SeparatorVisibility.Default,
				SeparatorColor = ColorResourceManager.CurrentColorSet.SecondaryUnselected,
	            IsGroupingEnabled = _isHistoryGroupingEnabled,
	            ItemTemplate = HistoryItemTemplate,
	            GroupingDescriptor = new DateToShortWithDayOfWeekDescriptor(),
            	GroupHeaderTemplate = (DataTemplate)Application.Current.Resources["ActivityGroupHeaderTemplate"]
	        };
	
	        // Platform-specific setting; it has no effect on other platforms.
	        iOSSpecific.ListView.SetSeparatorStyle(historyList.On<iOS>(), iOSSpecific.SeparatorStyle.FullWidth);
	
	        // Grouped mode binds History through the control's groupable source, using the date
	        // descriptor for headers; ungrouped mode binds the plain ItemsSource.
	        if (_isHistoryGroupingEnabled)
	        {
    			historyList.SetBinding(cListView.GroupableItemsSourceProperty, "History");
            }
            else
            {
    			historyList.SetBinding(ListView.ItemsSourceProperty, "History");
            }
    
            historyList.SetBinding(ListView.SelectedItemProperty, new Binding("SelectedHistoryItem", BindingMode.TwoWay, source: this));
			
	        // All children share one grid cell and overlap; the button sits at the bottom with the
	        // Add New tab's padding.
	        var layoutGrid = new Grid()
			{
				VerticalOptions = LayoutOptions.FillAndExpand,
				Children = {
					busyIndicator,
	                historyList,
					noHistoryMessage,
	                new ContentView()
	                {
	                    VerticalOptions = LayoutOptions.End,
	                    Padding = AddNewPage.Padding,
	                    Content = addNewButton
	                },
				}
			};
	
	        historyPage.Content = layoutGrid;
	        
	        _historyPageCreated = true;
	    }
	    
        private void CreateAddNewInputPanel()
        {
            // The panel is kept in ActivityPanelContent as well as shown in ActivityPanel.
            ActivityPanelContent = (View)Activator.CreateInstance(InputPanelType);
            ActivityPanel.Content = ActivityPanelContent;
        }
        
        public void ShowCancelToolBarItemOnAddNewTab()
        {
            var cancelToolbarItem = new ToolbarItem();
            cancelToolbarItem.Text = Locale_Activity.Cancel_Save_Activity_ButtonLabel;
			// Bound by path, so the command comes from the binding context the item receives.
			cancelToolbarItem.SetBinding(MenuItem.CommandProperty, "CancelNewActivityCommand");
			AddNewPage.ToolbarItems.Add(cancelToolbarItem);
        }

        /// <summary>
        /// Removes every messenger handler this page registered, including the paid-status one, so
        /// the next OnAppearing registers it again without duplicates.
        /// </summary>
        protected override void OnDisappearing()
		{
			UnRegisterMessages();
			PauseResumeTimer(false);

			base.OnDisappearing();

            DisableKeepScreenOnFlagAsNeeded();
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();
			
			if (!CanViewPage)
			{
				// Deferred to the main thread so the prompt and pop run after appearing finishes;
				// the rest of the setup is skipped.
				Task.Run(() =>
				{
					Device.BeginInvokeOnMainThread(async () =>
					{
						await GlobalServices.NotificationService.DisplayMessageWithPromptAsync(Locale_Shared.Notification_NoAccess_Caption,
							Locale_Shared.Notification_NoAccess_Message, new []{Locale_Shared.OkButtonLabel});
						await App.NavigationPage.Navigation.PopAsync();
					});
				});
				
				return;
			}

			PauseResumeTimer(true);

			var vm = this.BindingContext as IActivityViewModel;

			if (vm != null)
			{
				// Set on every appearance, whatever value it held before.
				if (vm.SaveTempData == false)
				{
					vm.SaveTempData = true;
				}
				var permissionService = GlobalServices.DevicePermissionService;
				
				if (permissionService.IsInProcessNotificationAvailable && vm.DisplayInProcessActivityPermissionDisabledView)
				{
					// The permission query runs off the UI thread; only the view-model update goes
					// back to the main thread.
					Task.Run(async () =>
					{
						if (await permissionService.IsDisplayNotificationsEnabled().ConfigureAwait(false))
						{
							Device.BeginInvokeOnMainThread(() => vm.DisplayInProcessActivityPermissionDisabledView = false);
						}
					});
				}
			}

			// Not awaited; it runs synchronously up to its first await, so it reads
			// _isFirstAppearing before the next line clears it.
			RefreshPaidStatus(vm);

			_isFirstAppearing = false;

			Messenger.Default.Register<PaidStatusChangedMessage>(this, m =>
			{
				RefreshPaidStatus(this.BindingContext as IActivityViewModel);
			});

            RefreshKeepScreenOnFeature();
		}

		/// <summary>
		/// If the activity needs the Health or BabyCare add-on and it is disabled, the save button
		/// becomes a learn-more button. On first appearance it also prompts, passing true when no
		/// activities exist yet. Otherwise a previously swapped button is restored.
		/// </summary>
		private async Task RefreshPaidStatus(IActivityViewModel vm)
		{
			if (vm != null)
			{
				if ((vm.IsHealth && !GlobalSettings.AddOnFeatures.IsHealthEnabled) || (vm.IsBabyCare && !GlobalSettings.AddOnFeatures.IsBabyCareEnabled))
				{
					SaveNewActivityButton.Text = Locale_Activity.LearnMore_SaveButton_Label;
					SaveNewActivityButton.Command = new Command(() =>
					{
						vm.DisplayUpgradeOfferPrompt(false);
					});

					if (_isFirstAppearing)
					{
						// For example, a count of 0 makes the prompt treat this as the first
						// activity.
						var activityCount = await vm.GetActivityCount();
						var isFirstHealthActivity = activityCount == 0;
						
						vm.DisplayUpgradeOfferPrompt(isFirstHealthActivity);
					}
				
					_saveNewActivityDisabled = true;
			
					return;
				}
			}
		
			if (_saveNewActivityDisabled)
			{
				Device.BeginInvokeOnMainThread(async () =>
				{
					// The restore waits 250 ms on the main thread; the flag below is cleared right
					// away, before this runs.
					await Task.Delay(250);
					
					SaveNewActivityButton.Text = Locale_Shared.AppBar_Save;
					// The button text and its SaveNewActivityCommand binding are set again to undo
					// the learn-more swap.
					SaveNewActivityButton.SetBinding(Button.CommandProperty, "SaveNewActivityCommand");
				});
	
				_saveNewActivityDisabled = false;
			}
		}
		
		/// <summary>
        /// Pause or resume timer, depending on if the app is currently in the background or foreground
        /// </summary>
        protected virtual void PauseResumeTimer(bool resumeTimer)
        {

        }
		
		private void UnRegisterMessages()
		{
			Messenger.Default.Unregister(this);
		}

        /// <summary>
        /// Turns the flag on only when the setting is enabled, Add New is current and it is not
        /// already on. In every other case except "already on for Add New" it is turned off if this
        /// page set it, for example when moving to the history tab.
        /// </summary>
        private void RefreshKeepScreenOnFeature()
        {
            if (IsKeepScreenOnSettingEnabled && CurrentPage == AddNewPage && _keepScreenOnFeatureCurrentlyEnabled == false)
            {
                GlobalServices.DeviceInfoService.SetKeepScreenOnFlag(true);
                _keepScreenOnFeatureCurrentlyEnabled = true;
            }
            else if (!(IsKeepScreenOnSettingEnabled && CurrentPage == AddNewPage))
            {
                DisableKeepScreenOnFlagAsNeeded();
            }
        }

        private void DisableKeepScreenOnFlagAsNeeded()
        {
            // Skips the device call when this page never set the flag.
            if (_keepScreenOnFeatureCurrentlyEnabled)
            {
                GlobalServices.DeviceInfoService.SetKeepScreenOnFlag(false);
                _keepScreenOnFeatureCurrentlyEnabled = false;
            }
        }
    }
}
