/*
 * Runs a Xamarin.Forms settings page that builds its list of child rows from a
 * MainSettingsViewModel binding context and exposes commands that push other settings pages onto
 * the navigation stack. The constructor creates the named controls and fills the child list once.
 * It hides the time picker interval row on platforms other than iOS, and hides the purchases group
 * once every product is bought. OnAppearing rebuilds the child list on every appearance after the
 * first, so changes made on pushed pages show when the user returns. Child rows and the add row
 * both go through HandleChildRowCommand, which prepares the view model before pushing
 * EditChildPage.
 */
using System.Threading.Tasks;
using FenraVel.Common.Services;
using FenraVel.Contracts.Enums;
using FenraVel.Models.Setting;
using FenraVel.Resx.Settings.Main;
using DalbeTro.Common.CustomControls.Base;
using DalbeTro.Pages.Settings.Common;
using DalbeTro.Pages.Settings.Main.Parts;
using DalbeTro.Pages.Settings.Sharing;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Locale_MainSettings = FenraVel.Resx.Settings.Main.Locale_MainSettings;

namespace DalbeTro.Pages.Settings.Main
{
    [XamlFilePath("Pages\\Settings\\Main\\MainSettingsPage.xaml")]
    public partial class MainSettingsPage : cBasePage
    {
        #region Private Fields

		/// <summary>
		/// Stays true until the first OnAppearing, so the list the constructor just built is not
		/// rebuilt straight away.
		/// </summary>
		private bool _firstLoad = true;

		// Named elements that the hand-written InitializeComponent (MainSettingsPage.InitializeComponent) assigns.
		private MainSettingsPage thisPage;
		private SettingsGroupView ChildrenSettingsGroupView;
		private StackLayout ChildrenSettingsStackLayout;
		private SettingsGroupView FamilySettingsGroupView;
		private SettingRowSwitch TimePickerIntervalSwitchSettingRow;
		private SettingsGroupView PurchasesSettingsGroup;

		#endregion Private Fields

        #region Public Constructors

        public MainSettingsPage()
		{
			InitializeComponent();

			// Adds rows here only if BindingContext is already a MainSettingsViewModel at this
			// point; otherwise RefreshChildren returns and the list stays empty until a later
			// appearance.
			RefreshChildren();

			if (Device.RuntimePlatform != Device.iOS)
			{
				TimePickerIntervalSwitchSettingRow.IsVisible = false;
			}

			if (FenraVel.ViewModels.MainViewModel.PurchasedAllAvailableProducts)
			{
				PurchasesSettingsGroup.IsVisible = false;
			}
		}

        #endregion Public Constructors

        #region Protected Methods

        protected override void OnAppearing()
		{
			// The first appearance comes right after the constructor has filled the list; later
			// ones, such as returning from EditChildPage, rebuild it.
			if (_firstLoad)
			{
				_firstLoad = false;
			}
			else
			{
				RefreshChildren();
			}

			base.OnAppearing();
		}

        #endregion Protected Methods

        #region Private Methods

        private void RefreshChildren()
        {
            if (!(BindingContext is FenraVel.ViewModels.Settings.Main.MainSettingsViewModel vm))
            {
                return;
            }

            // Clearing first lets this method run on every appearance without duplicating rows.
            ChildrenSettingsStackLayout.Children.Clear();

            // With the family panel off, both groups are hidden and the just-cleared layout stays
            // empty.
            if (!vm.ShowFamilyPanel)
            {
                ChildrenSettingsGroupView.IsVisible = false;
                FamilySettingsGroupView.IsVisible = false;
                return;
            }

            ChildrenSettingsGroupView.IsVisible = true;
            FamilySettingsGroupView.IsVisible = true;

            // Each foreach iteration has its own child variable, so each row's command edits the
            // child it was built for.
            foreach (var child in vm.ActiveChildren)
            {
                var row = new SettingRowNavigation
                {
                    Text = child.Name,
                    Command = new Command(async () => await HandleChildRowCommand(child)),
                    ShowBottomSeparator = true
                };

                ChildrenSettingsStackLayout.Children.Add(row);
            }

            // With zero inactive children, the add row is last, has no bottom separator and no
            // activate row follows; with two, the add row gets a separator and the activate row is
            // appended below it.
            var showInactiveChildrenRow = vm.InactivateChildren.Count > 0;

            ChildrenSettingsStackLayout.Children.Add(new SettingRowNavigation
            {
                Text = Locale_MainSettings.AddNewChild_ButtonLabel,
                Command = new Command(async () =>
                {
                    await HandleChildRowCommand(null);
                }),
                ShowBottomSeparator = showInactiveChildrenRow
            });

            if (showInactiveChildrenRow)
            {
                ChildrenSettingsStackLayout.Children.Add(new SettingRowNavigation
                {
                    Text = Locale_MainSettings.ActivateChild_ButtonLabel,
                    Command = new Command(async () =>
                    {
                        var page = new ActivateChildPage();
                        await Navigation.PushAsync(page);
                    })
                });
            }
        }

        /// <summary>
        /// A null child means a new child is created for editing rather than an existing one being
        /// selected.
        /// </summary>
        private async Task HandleChildRowCommand(Child child)
        {
            var vm = BindingContext as FenraVel.ViewModels.Settings.Main.MainSettingsViewModel;

            if (child == null)
            {
                vm.CreateNewChildForEdit();
            }
            else
            {
                vm.SelectChildToEdit(child);
            }

            // The title follows the same null check, so one page class serves both adding and
            // editing.
            var page = new EditChildPage
            {
                Title = child == null ? Locale_MainSettings.AddNewChild_PageTitle : Locale_MainSettings.EditChild_PageTitle
            };

            await Navigation.PushAsync(page);
        }

		#endregion Private Methods

        #region Public Properties

        /// <summary>
        /// Created on first read and cached, unlike the other command properties below, which build
        /// a new Command on every get.
        /// </summary>
        public Command EditProfileCommand
		{
			get
			{
				return _editProfileCommand ?? (_editProfileCommand = new Command(EditProfile));
			}
		}
		private Command _editProfileCommand = null;

		public Command ShowFamilyTimeCalculationSettingsCommand
		{
			get
			{
				return new Command(() =>
				{
					//Always reset this view model otherwise we will get caching issues
					App.Locator.TimeCalculationSettingsViewModel = null;

					var page = new TimeCalculationSettingsPage();
					// PushAsync is not awaited here, so the command returns before navigation
					// finishes.
					Navigation.PushAsync(page);
				});
			}
		}

		public Command ShowMainPageSettingsCommand
		{
			get
			{
				return new Command(() =>
				{
					var page = new MainPageSettingsPage();
					Navigation.PushAsync(page);
				});
			}
		}

		public Command ShowActivitySettingsCommand
		{
			get
			{
				return new Command(() =>
				{
					var page = new ActivitySettingsPage();
					Navigation.PushAsync(page);
				});
			}
		}

		public Command ShowManageSharingPageCommand
		{
			get
			{
				return new Command(async () =>
				{
					//Always reset this view model otherwise we will get caching issues
					App.Locator.ManageSharingViewModel = null;

					var page = new ManageSharingPage();
					// The tab is set before the push, so the page opens on the family member tab.
					page.SetCurrentTabToMemberOfFamily();
					await Navigation.PushAsync(page);
				});
			}
		}

		/// <summary>
		/// Copies the user and family into the view model first, so EditUserFamilyPage works on
		/// that copy; does nothing if BindingContext is not a MainSettingsViewModel.
		/// </summary>
		private void EditProfile()
		{
			if (!(BindingContext is FenraVel.ViewModels.Settings.Main.MainSettingsViewModel vm))
			{
				return;
			}

			vm.CopyUserAndFamilyForEdit();

			Navigation.PushAsync(new EditUserFamilyPage());
		}

		public DisplayURLInBrowserPageHelper UrlHelper
		{
			get 
			{
				// Created on first read and then reused for the life of the page.
				return _urlHelper ?? (_urlHelper = new DisplayURLInBrowserPageHelper());
			}
		}
        private DisplayURLInBrowserPageHelper _urlHelper = null;

        public Command EditNightModeCommand
        {
            get
            {
                return new Command(async () =>
                {
                    var page = new NightModeSettingsPage();
                    await Navigation.PushAsync(page);
                });
            }
        }

        public bool IsPresentationModeEnabled
        {
            get
            {
                // Reads GlobalSettings directly rather than the binding context, and reports false
                // while AppSettings is null.
                return (GlobalSettings.AppSettings != null &&
                        GlobalSettings.AppSettings.IsInPresentationMode);
            }
            set
            {
                // A null AppSettings makes the set a no-op, and an unchanged value skips the
                // assignment, so IsInPresentationMode is only written when it actually changes.
                var appSettings = GlobalSettings.AppSettings;
                if (appSettings == null)
                {
                    return;
                }

                if (value == appSettings.IsInPresentationMode)
                {
                    return;
                }

                appSettings.IsInPresentationMode = value;
            }
        }

        public Command ShowBackgroundSettingsCommand
        {
            get
            {
                return new Command(async () =>
                {
                    //Always reset this view model otherwise we will get caching issues
                    App.Locator.BackgroundSettingsViewModel = null;

                    var page = new BackgroundSettingsPage();
                    await Navigation.PushAsync(page);
                });
            }
        }

		#endregion Public Properties
    }
}
