/*
 * Shows the growth history and opens a history entry for viewing or editing. EditActivity picks an
 * input panel and an activity view model from the entry's runtime type name, then pushes an edit
 * page built around them. That page listens on the MvvmLight messenger for a close message, and
 * when it disappears it refreshes the history of the page's GrowthViewModel. GetPageTitleFromVM
 * gives the title for the Android wrapper page. AddItemCommand clears the vital stat view model
 * and navigates to the vital stat page.
 */
using System;
using System.Reflection;
using Xamarin.Forms;
using FenraVel.ViewModels.Reporting.Health;
using FenraVel.Contracts.Models.Activity;
using FenraVel.ViewModels.Base.Interfaces;
using FenraVel.Common.Services;
using FenraVel.Resx;
using DalbeTro.Common.CustomControls.Base;
using DalbeTro.Pages.Base;
using DalbeTro.Pages.Health.InputPanels;
using GalaSoft.MvvmLight.Messaging;
using FenraVel.Resx.Health.ManualVitalStat;
using FenraVel.Common.PCL.Common.Services.Event.Contracts;
using DalbeTro.Pages.Health;
using FenraVel.Resx.Settings.MenuItems;

namespace DalbeTro.Pages.Reporting.Health
{
    public partial class GrowthPage : cTabbedPage
    {
        // The page's view model, and the activity view model of an entry opened for editing.
        private GrowthViewModel _viewModel => BindingContext as GrowthViewModel;
        /// <summary>
        /// Set only by EditActivity and cleared in the edit page's Disappearing handler, so a
        /// non-null value there means history has not yet been refreshed for that edit.
        /// </summary>
        private IActivityViewModel _currentActivityViewModel;
        private Command _addItemCommand;

        // A history row (GrowthPage.HistoryItemTemplate) for the hand-written InitializeComponent
        // (GrowthPage.InitializeComponent).
        private object LoadHistoryItemTemplate() => CreateHistoryItemTemplate().CreateContent();

        #region Private Methods

        private void EditActivity(IActivity activity)
        {
            // Both are reset at the start so no panel type or view model from an earlier edit
            // carries over.
            Type _inputPanelType = null;
            _currentActivityViewModel = null;

            var activityType = activity.GetType();
            // Birth vital stat parts are matched by exact runtime type and are never opened: a
            // notification is shown and the method returns.
            if (activityType == typeof(FenraVel.ViewModels.Reporting.Health.Parts.BirthVitalStatActivityPart))
            {
                FenraVel.Common.Services.GlobalServices.NotificationService.DisplayMessage(FenraVel.Resx.Reporting.Locale_Reporting_Growth.Notification_BirthVitalStatNotEditable_Message, FenraVel.Resx.Reporting.Locale_Reporting_Growth.Notification_BirthVitalStatNotEditable_Caption);
                return;
            }
            // Matches on the simple type name, so only types named DoctorVisit or ManualVitalStat
            // pick a panel and view model here.
            switch (activityType.Name)
            {
                case nameof(FenraVel.Models.Health.DoctorVisit):
                    _inputPanelType = typeof(DoctorVisitInputPanel);
                    //needed to ensure the reporting category "child", "pair" is selected when the VM is created
                    App.Locator.DoctorVisitViewModel = null;

                    _currentActivityViewModel = App.Locator.DoctorVisitViewModel;
                    break;
                case nameof(FenraVel.Models.Health.ManualVitalStat):
                    _inputPanelType = typeof(ManualVitalStatInputPanel);
                    //needed to ensure the reporting category "child", "pair" is selected when the VM is created
                    App.Locator.ManualVitalStatViewModel = null;

                    _currentActivityViewModel = App.Locator.ManualVitalStatViewModel;
                    break;
            }
            // When the view model refuses the activity (returns false), no edit page is built or
            // pushed.
            if (!_currentActivityViewModel.SetViewEditActivity(activity)) return;
            ViewEditActivityView view = new ViewEditActivityView { InputPanelType = _inputPanelType, BindingContext = _currentActivityViewModel };
            // Called after the object initializer, so InputPanelType and BindingContext are
            // already set when PostInit runs.
            view.PostInit();
            ToolbarItem deleteButton = new ToolbarItem { Text = FenraVel.Resx.Shared.Activity.Locale_Activity.Delete_Activity_ButtonLabel };
            // The binding's source is the activity view model itself, not the toolbar item's
            // binding context, so Delete runs that view model's DeleteExistingActivityCommand.
            deleteButton.SetBinding(MenuItem.CommandProperty, new Binding("DeleteExistingActivityCommand", BindingMode.Default, null, null, null, _currentActivityViewModel));
            if (Device.RuntimePlatform != Device.iOS)
            {
                deleteButton.Order = ToolbarItemOrder.Secondary;
            }
            Page editActivityPage = new cBasePage { Content = view, Title = FenraVel.Resx.Shared.Activity.Locale_Activity.ViewEdit_Header_Label, Padding = 0 };
            editActivityPage.ToolbarItems.Add(deleteButton);

            // On Android the edit page is wrapped in a one-child cTabbedPage, and the wrapper is
            // what gets pushed and what the event handlers below attach to.
            if (Device.RuntimePlatform == Device.Android)
            {
                cTabbedPage wrapperPage = new cTabbedPage { Title = GetPageTitleFromVM(_currentActivityViewModel) };
                wrapperPage.Children.Add(editActivityPage);
                editActivityPage = wrapperPage;
            }

            // Registration happens on every Appearing and is undone on Disappearing, so the close
            // handler is live only while the edit page is shown. The page object is the
            // registration key.
            editActivityPage.Appearing += (sender, args) =>
            {
                Messenger.Default.Register<string>(editActivityPage, (message) =>
                {
                    switch (message)
                    {
                        case "CloseViewEditActivity":
                            // Unregisters before popping. The pop then raises Disappearing, which
                            // unregisters again and refreshes the history.
                            Messenger.Default.Unregister(editActivityPage);
                            Navigation.PopAsync();
                            break;
                    }
                });
            };
            editActivityPage.Disappearing += (sender, args) =>
            {
                // Clearing the field after the first refresh means later Disappearing events for
                // the same page do not refresh again.
                if (_currentActivityViewModel != null)
                {
                    _currentActivityViewModel = null;
                    _viewModel.RefreshHistory();
                }

                Messenger.Default.Unregister(editActivityPage);
            };
            Navigation.PushAsync(editActivityPage);
        }

        /// <summary>
        /// Tries four sources in order: the two known activity types, the menu item for the
        /// activity type, then a Locale.PageTitle property found by reflection. If none yields a
        /// title, it returns an empty string.
        /// </summary>
        private string GetPageTitleFromVM(IActivityViewModel vm)
        {
            if (vm.TypeOfActivity == typeof(FenraVel.Models.Health.ManualVitalStat))
            {
                return FenraVel.Resx.Health.ManualVitalStat.Locale_ManualVitalStat.ViewEdit_PageTitle;
            }
            else if (vm.TypeOfActivity == typeof(FenraVel.Models.Health.DoctorVisit))
            {
                return Locale_MenuItems.Health_Doctor_Visit;
            }
            FenraVel.Models.Setting.MenuItem menuItem = FenraVel.ViewModels.ViewModelLocator.ContainerLocator.Container.Resolve<IAppDependencyHelper>().GetMenuItemForActivityType(vm.TypeOfActivity);
            if (menuItem != null)
            {
                return menuItem.DisplayName;
            }
            //try to do this via reflection
            var localeProp = vm.GetType().GetRuntimeProperty("Locale");
            if (localeProp != null)
            {
                var localeValue = localeProp.GetValue(vm);
                if (localeValue != null)
                {
                    var pageTitleProp = localeValue.GetType().GetRuntimeProperty("PageTitle");
                    if (pageTitleProp != null)
                    {
                        return pageTitleProp.GetValue(localeValue).ToString();
                    }
                }
            }
            return string.Empty;
        }
        #endregion Private Methods

        /// <summary>
        /// Created on first access and cached, so every read returns the same Command instance.
        /// </summary>
        public Command AddItemCommand => _addItemCommand ?? (_addItemCommand = new Command(AddItem));

        private void AddItem()
        {
            // Cleared the same way as in EditActivity before the vital stat page is opened.
            App.Locator.ManualVitalStatViewModel = null;

            App.Locator.GrowthViewModel.NavigationService.NavigateToAsync(GlobalConstants.Pages.Health.ManualVitalStatPage);
        }
    }
}
