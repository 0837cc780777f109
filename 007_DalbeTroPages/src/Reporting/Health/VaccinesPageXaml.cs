using System;
using System.CodeDom.Compiler;
using System.Linq;
using System.Reflection;
using Xamarin.Forms;
using DalbeTro.Pages.Base;
using DalbeTro.Common.CustomControls;
using DalbeTro.Common.CustomControls.Base;
using GalaSoft.MvvmLight.Messaging;
using Xamarin.Forms.Xaml;
using LocaleReporting = FenraVel.Resx.Reporting.Locale_Reporting_Vaccines;
using LocaleReportingShared = FenraVel.Resx.Reporting.Locale_Reporting_Shared;
using LocaleShared = FenraVel.Resx.Shared.Locale_Shared;
using FenraVel.ViewModels.Reporting.Health;
using FenraVel.ViewModels.Base.Interfaces;
using FenraVel.Contracts.Models.Activity;
using FenraVel.Contracts.Services.Stores.ApplicationSettings;
using FenraVel.Common.Services;
using LocaleActivity = FenraVel.Resx.Shared.Activity.Locale_Activity;
using LocaleReferenceData = FenraVel.Resx.Shared.ReferenceData.Locale_ReferenceData;
using DalbeTro.Common;
using DalbeTro.Common.Resources.Converters;
using DalbeTro.Pages.Health.InputPanels;
using FenraVel.ViewModels.Health;
using FenraVel.Models.Setting;
using GlobalMenuItems = FenraVel.Resx.Settings.MenuItems.Locale_MenuItems;

using GlobalResources = FenraVel.Resx.Settings.MenuItems.Locale_MenuItems;
using FenraVel.ViewModels;
using Xamarin.Forms.Internals;
using VmLocator = FenraVel.ViewModels.ViewModelLocator;
using FenraVel.Common.PCL.Common.Services.Event.Contracts;
using FenraVel.Common.PCL.ViewModels.Messages;
using FenraVel.Models.Health;
using FenraVel.Resx.Health.ManualVaccine;

//DO NOT CHANGE NAMESPACE
namespace DalbeTro.Pages.Reporting.Health
{
	public partial class VaccinesPage : cBasePage
	{
		readonly VaccinesViewModel _viewModel;
		IActivityViewModel _currentActivityViewModel;
		private bool _firstOnAppearing = true;

		public VaccinesPage() 
		{
			InitializeComponent();

			_viewModel = App.Locator.VaccinesViewModel;
		}

		protected override void OnAppearing()
		{
			base.OnAppearing ();

			// Later appearances, such as coming back from an edit or add page, only reload the
			// history; the upgrade offer is sent once per page instance.
			if (_firstOnAppearing == false)
			{
				// This will refresh the history list to make sure it refreshes, given the changes made to the 
				// state of an activity on screen
				_viewModel.RefreshHistory ();
				return;
			}

			// The list still shows when the add-on is missing; the message only asks for the
			// upgrade offer to be displayed.
			if(GlobalSettings.AddOnFeatures.IsHealthEnabled == false)
			{
				Messenger.Default.Send(new DisplayUpgradeOfferForMenuItemMessage(ValidMenuItems.Vaccines, true));
			}

			_firstOnAppearing = false;
		}

		IActivity _selectedHistoryItem;
		public IActivity SelectedHistoryItem
		{
			get 
			{ 
				return _selectedHistoryItem;
			}
			set 
			{ 
				if (_selectedHistoryItem == value)
					return;

				_selectedHistoryItem = value; 
				if (value == null)
					return;

				// Resetting it for reselectability correctly
				_selectedHistoryItem = null;
				OnPropertyChanged ("SelectedHistoryItem");
				EditActivity (value);

			}
		}


		void EditActivity(IActivity activity)
		{
			Type inputPanelType = null;
			_currentActivityViewModel = null;

			switch (activity.GetType ().Name)
			{
				case nameof(DoctorVisit):
					{
						inputPanelType = typeof(DoctorVisitInputPanel);
						// Assigning null makes the locator hand back a fresh view model on the
						// next read, so the edit page does not reuse state from an earlier edit.
						App.Locator.DoctorVisitViewModel = null;
						_currentActivityViewModel = App.Locator.DoctorVisitViewModel;
						break;
					}
				case nameof(ManualVaccine):
					{
						inputPanelType = typeof(ManualVaccineInputPanel);
						App.Locator.ManualVaccineViewModel = null;
						_currentActivityViewModel = App.Locator.ManualVaccineViewModel;
						break;
					}
			}

			// Only DoctorVisit and ManualVaccine set a view model; any other activity type leaves
			// it null and this call throws.
			if (_currentActivityViewModel.SetViewEditActivity (activity) == false)
			{
				return;
			}

			// Building custom toolbar menu items for the edit page that may be needed for
			// platform specific criteria
			var ts = new ToolbarItem();
			ts.Text = LocaleActivity.Delete_Activity_ButtonLabel;
			ts.SetBinding (ToolbarItem.CommandProperty, new Binding ("DeleteExistingActivityCommand", source:_currentActivityViewModel));

			// iOS won't allow forms developers to display a "Delete" title type toolbar menu on the right side
			// so we need to place it at the Same position as the Done/Save button, hence the need to change the Order
			if (Device.RuntimePlatform != Device.iOS)
			{
				ts.Order = ToolbarItemOrder.Secondary;
			}

			var viewPage = new ViewEditActivityView()
			{
				InputPanelType = inputPanelType,
				BindingContext = _currentActivityViewModel
			};
			viewPage.PostInit();

			var viewEditPage = new cBasePage
			{
				Content = viewPage,
				Title = LocaleActivity.ViewEdit_Header_Label,
				ToolbarItems = { ts },
				Padding = new Thickness(0)
			};

			Page editActivityPage = viewEditPage;

			// On Android the edit page is wrapped in a one-tab tabbed page, and the title is set
			// on the wrapper.
			if (Device.RuntimePlatform == Device.Android) 
			{
				var tabbedPage = new cTabbedPage()
				{
					Title = GetPageTitleFromVM(_currentActivityViewModel)
				};
				tabbedPage.Children.Add (viewEditPage);

				editActivityPage = tabbedPage;
			}

			// Registration happens on every Appearing and is dropped on Disappearing, so only the
			// visible edit page reacts to "CloseViewEditActivity".
			editActivityPage.Appearing += (sender, args) => 
			{
				Messenger.Default.Register<string> (editActivityPage, message => 
				{
					if (message == "CloseViewEditActivity") 
					{
						Messenger.Default.Unregister (editActivityPage);
						Navigation.PopAsync ();
					}
				});
			};

			editActivityPage.Disappearing += (sender, args) => 
			{
				// The field is cleared first so a second Disappearing, for example after a pushed
				// child page returns, does not refresh the history again.
				if (_currentActivityViewModel != null) 
				{
					_currentActivityViewModel = null;
					_viewModel.RefreshHistory ();
				}

				Messenger.Default.Unregister (editActivityPage);
			};

			Navigation.PushAsync (editActivityPage);
		}

		/// <summary>
		/// Lookup order: fixed titles for the two known types, then the menu item mapped to the
		/// activity type, then a PageTitle property on the view model's Locale object found by
		/// reflection, else an empty string.
		/// </summary>
		private string GetPageTitleFromVM(IActivityViewModel vm)
		{
			// Some view models just define their own `Locale` special. Doctor visit for example
			// is a type of doctor appointment.
			if (vm.TypeOfActivity == typeof (ManualVaccine)) 
			{
				return Locale_ManualVaccine.ViewEdit_PageTitle;
			}

			if (vm.TypeOfActivity == typeof (DoctorVisit)) 
			{
				return GlobalResources.Health_Doctor_Visit;
			}

			// Global Menu Item from Type Association
			var appDependencyHelper = ViewModelLocator.ContainerLocator.Container.Resolve<IAppDependencyHelper> ();
			var menuItem = appDependencyHelper.GetMenuItemForActivityType(vm.TypeOfActivity);

			if (menuItem != null) 
			{
				return menuItem.DisplayName;
			}

			var locale = vm.GetType ().GetRuntimeProperty ("Locale");
			if (locale != null) 
			{
				var localeValue = locale.GetValue (vm);
				if (localeValue != null) 
				{
					// Optionally, it's a `PageTitle` on `Locale`
					var localePageTitle = localeValue.GetType ().GetRuntimeProperty ("PageTitle");
					if (localePageTitle != null) 
					{
						// If PageTitle exists but returns null, ToString throws here.
						return localePageTitle.GetValue (localeValue).ToString ();
					}
				}
			}

			return string.Empty;
		} 

		Command _addItemCommand;
		public Command AddItemCommand 
		{
			get 
			{ 
				// Created on first read and cached, so the toolbar binding always gets the same
				// Command.
				return _addItemCommand ?? (_addItemCommand = new Command(AddItem));
			}
		}
		/// <summary>
		/// Adds only manual vaccines; doctor visits here are only edited from the list.
		/// </summary>
		private void AddItem() 
		{
			// Setting to null signals navigation that the view model passed to
			// the new view must be created, or the singleton simply used
			App.Locator.ManualVaccineViewModel = null;

			App.Locator.VaccinesViewModel
				.NavigationService
				.NavigateToAsync(GlobalConstants.Pages.Health.ManualVaccinePage);

		}
 	}
}
