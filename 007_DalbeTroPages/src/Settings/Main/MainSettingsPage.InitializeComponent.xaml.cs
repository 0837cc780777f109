/*
 * Builds the main settings page in code as grouped setting sections above a footer, all inside a
 * scroll view. A few elements are registered in a name scope and also stored in fields. Page
 * resources are filled before any GetStaticResource lookup, which falls back to application
 * resources. Navigation rows bind commands on the page itself, while switches and pickers bind to
 * the Locator's MainSettingsViewModel.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using FenraVel.Common.Services;
using FenraVel.Resx.Settings;
using FenraVel.Resx.Settings.Main;
using DalbeTro.Common.CustomControls;
using DalbeTro.Common.CustomControls.Base;
using DalbeTro.Common.CustomControls.Buttons;
using DalbeTro.Common.Resources.Converters.Enums;
using DalbeTro.Pages.Settings.Common;

namespace DalbeTro.Pages.Settings.Main
{
	public partial class MainSettingsPage : cBasePage
	{
		/// <summary>
		/// Resources must be assigned and filled before any GetStaticResource lookup below, or
		/// page-level keys such as the measurement converter fall through to application resources
		/// and throw.
		/// </summary>
		private void InitializeComponent()
		{
			var measurementScaleConverter = new MeasurementScaleEnumToStringConverter();
			var settingsCommonResources = new ResourceDictionary();
			var pageResources = new ResourceDictionary();

			var childrenGroup = new SettingsGroupView();
			var childrenStack = new StackLayout();

			var sharedFamilyGroup = new SettingsGroupView();
			var manageChildrenRow = new SettingRowNavigation();

			var familyGroup = new SettingsGroupView();
			var familyStack = new StackLayout();
			var timeCalculationRow = new SettingRowNavigation();

			var userGroup = new SettingsGroupView();
			var userStack = new StackLayout();
			var userProfileRow = new SettingRowNavigation();

			var generalGroup = new SettingsGroupView();
			var generalStack = new StackLayout();
			var mainPageSettingsRow = new SettingRowNavigation();
			var activitySettingsRow = new SettingRowNavigation();
			var measurementScaleRow = new SettingRowPicker();
			var timePickerIntervalRow = new SettingRowSwitch();
			var showTipsRow = new SettingRowSwitch();

			var appearanceGroup = new SettingsGroupView();
			var appearanceStack = new StackLayout();
			var backgroundRow = new SettingRowNavigation();
			var nightModeRow = new SettingRowNavigation();
			var systemFontsRow = new SettingRowSwitch();

			var syncingGroup = new SettingsGroupView();
			var syncingStack = new StackLayout();
			var syncDescriptionLabel = new cLabel();
			var lastSyncContent = new LabeledContent();
			var lastSyncLabel = new cLabel();
			var syncNowButton = new ButtonSecondary();

			var purchasesGroup = new SettingsGroupView();
			var restorePurchasesButton = new ButtonSecondary();

			var aboutGroup = new SettingsGroupView();
			var aboutStack = new StackLayout();
			var privacyPolicyRow = new SettingRowNavigation();
			var termsOfServiceRow = new SettingRowNavigation();

			var leftHeartLabel = new cLabel();
			var craftedLabel = new cHtmlLabel();
			var rightHeartLabel = new cLabel();
			var footerGrid = new Grid();
			var mainStack = new StackLayout();
			var scrollView = new ScrollView();

			INameScope nameScope = NameScope.GetNameScope(this) ?? new NameScope();
			NameScope.SetNameScope(this, nameScope);
			RegisterElementName(nameScope, "thisPage", this);
			RegisterElementName(nameScope, "ChildrenSettingsGroupView", childrenGroup);
			RegisterElementName(nameScope, "ChildrenSettingsStackLayout", childrenStack);
			RegisterElementName(nameScope, "FamilySettingsGroupView", familyGroup);
			RegisterElementName(nameScope, "TimePickerIntervalSwitchSettingRow", timePickerIntervalRow);
			RegisterElementName(nameScope, "PurchasesSettingsGroup", purchasesGroup);

			thisPage = this;
			ChildrenSettingsGroupView = childrenGroup;
			ChildrenSettingsStackLayout = childrenStack;
			FamilySettingsGroupView = familyGroup;
			TimePickerIntervalSwitchSettingRow = timePickerIntervalRow;
			PurchasesSettingsGroup = purchasesGroup;

			Resources = pageResources;
			pageResources.Add("MeasurementScaleEnumToStringConverter", measurementScaleConverter);
			settingsCommonResources.SetAndLoadSource(
				new Uri("/Pages/Settings/Common/SettingsCommonResources.xaml;assembly=DalbeTro", UriKind.RelativeOrAbsolute),
				"Pages/Settings/Common/SettingsCommonResources.xaml",
				typeof(MainSettingsPage).Assembly,
				null);
			pageResources.Add(settingsCommonResources);

			Title = Locale_MainSettings.PageTitle;
			Padding = new Thickness(0d);
			SetBinding(BindingContextProperty, new Binding("MainSettingsViewModel", source: GetStaticResource("Locator")));
			SetDynamicResource(BackgroundColorProperty, "PageBackgroundColor");

			scrollView.Padding = global::DalbeTro.Common.Constants.PagePadding;
			mainStack.Padding = new Thickness(0d, 3d, 1d, 48d);
			mainStack.Spacing = 18d;

			// Children
			childrenGroup.SetValue(SettingsGroupView.HeaderTextProperty, Locale_MainSettings.SectionTitle_Children);
			childrenGroup.ControlTemplate = (ControlTemplate)GetStaticResource("SettingsGroupViewTemplate");
			childrenStack.Spacing = 0d;
			childrenGroup.Content = childrenStack;
			mainStack.Children.Add(childrenGroup);

			// My shared family
			sharedFamilyGroup.SetValue(SettingsGroupView.HeaderTextProperty, Locale_MainSettings.SectionTitle_MySharedFamily);
			sharedFamilyGroup.ControlTemplate = (ControlTemplate)GetStaticResource("SettingsGroupViewTemplate");
			sharedFamilyGroup.SetBinding(IsVisibleProperty, new Binding("IsMemberOfFamily", source: GlobalSettings.AppSettings));
			manageChildrenRow.SetValue(SettingRowNavigation.TextProperty, Locale_MainSettings.MySharedFamily_ManageChildren_TitleLabel);
			manageChildrenRow.SetValue(SettingRowNavigation.DetailHtmlTextProperty, Locale_MainSettings.MySharedFamily_ManageChildren_DetailHtmlLabel);
			manageChildrenRow.SetBinding(BaseSettingRowView.CommandProperty, new Binding("ShowManageSharingPageCommand", source: this));
			sharedFamilyGroup.Content = manageChildrenRow;
			mainStack.Children.Add(sharedFamilyGroup);

			// My family
			familyGroup.SetValue(SettingsGroupView.HeaderTextProperty, Locale_MainSettings.SectionTitle_MyFamily);
			familyGroup.ControlTemplate = (ControlTemplate)GetStaticResource("SettingsGroupViewTemplate");
			familyStack.Spacing = 0d;
			timeCalculationRow.SetValue(SettingRowNavigation.TextProperty, Locale_MainSettings.TimeCalculation_SectionLabel);
			timeCalculationRow.SetBinding(BaseSettingRowView.CommandProperty, new Binding("ShowFamilyTimeCalculationSettingsCommand", source: this));
			familyStack.Children.Add(timeCalculationRow);
			familyGroup.Content = familyStack;
			mainStack.Children.Add(familyGroup);

			// User
			userGroup.SetValue(SettingsGroupView.HeaderTextProperty, Locale_MainSettings.SectionTitle_User);
			userGroup.ControlTemplate = (ControlTemplate)GetStaticResource("SettingsGroupViewTemplate");
			userStack.Spacing = 0d;
			userProfileRow.SetValue(SettingRowNavigation.TextProperty, Locale_MainSettings.UserProfile_SectionLabel);
			userProfileRow.SetBinding(BaseSettingRowView.CommandProperty, new Binding("EditProfileCommand", source: this));
			userStack.Children.Add(userProfileRow);
			userGroup.Content = userStack;
			mainStack.Children.Add(userGroup);

			// General
			generalGroup.SetValue(SettingsGroupView.HeaderTextProperty, Locale_MainSettings.SectionTitle_General);
			generalGroup.ControlTemplate = (ControlTemplate)GetStaticResource("SettingsGroupViewTemplate");
			generalStack.Spacing = 0d;

			mainPageSettingsRow.SetValue(SettingRowNavigation.TextProperty, Locale_MainSettings.MainPageSettings_ButtonLabel);
			mainPageSettingsRow.SetBinding(BaseSettingRowView.CommandProperty, new Binding("ShowMainPageSettingsCommand", source: this));
			mainPageSettingsRow.SetValue(BaseSettingRowView.ShowBottomSeparatorProperty, true);
			generalStack.Children.Add(mainPageSettingsRow);

			activitySettingsRow.SetValue(SettingRowNavigation.TextProperty, Locale_MainSettings.ActivitySettings_ButtonLabel);
			activitySettingsRow.SetBinding(BaseSettingRowView.CommandProperty, new Binding("ShowActivitySettingsCommand", source: this));
			activitySettingsRow.SetValue(BaseSettingRowView.ShowBottomSeparatorProperty, true);
			generalStack.Children.Add(activitySettingsRow);

			measurementScaleRow.SetValue(SettingRowPicker.TextProperty, Locale_MainSettings.MeasurementScaleLabel);
			measurementScaleRow.SetBinding(SettingRowPicker.AvailableValuesProperty, new Binding("AvailableMeasurementScales"));
			measurementScaleRow.SetBinding(SettingRowPicker.SelectedItemProperty, new Binding("SelectedMeasurementScale", BindingMode.TwoWay));
			measurementScaleRow.SetBinding(SettingRowPicker.ItemDisplayBindingForLabelProperty, new Binding("SelectedMeasurementScaleAsString"));
			measurementScaleRow.ItemDisplayBindingForPicker = new Binding(".", converter: (IValueConverter)GetStaticResource("MeasurementScaleEnumToStringConverter"));
			measurementScaleRow.SetValue(SettingRowPicker.PickerTitleProperty, Locale_MainSettings.MeasurementScaleLabel);
			measurementScaleRow.SetValue(BaseSettingRowView.ShowBottomSeparatorProperty, true);
			generalStack.Children.Add(measurementScaleRow);

			timePickerIntervalRow.SetValue(SettingRowSwitch.TextProperty, Locale_MainSettings.Use5MinuteTimePickerInterval);
			timePickerIntervalRow.SetBinding(SettingRowSwitch.IsToggledProperty, new Binding("ApplicationSettings.UseDefaultTimePickerInterval", BindingMode.TwoWay));
			timePickerIntervalRow.SetValue(BaseSettingRowView.ShowBottomSeparatorProperty, true);
			generalStack.Children.Add(timePickerIntervalRow);

			showTipsRow.SetValue(SettingRowSwitch.TextProperty, Locale_MainSettings.ShowTips_Label);
			showTipsRow.SetBinding(SettingRowSwitch.IsToggledProperty, new Binding("ApplicationSettings.DoNotDisplayTipMessages", BindingMode.TwoWay, (IValueConverter)GetStaticResource("InverseBooleanConverter")));
			generalStack.Children.Add(showTipsRow);

			generalGroup.Content = generalStack;
			mainStack.Children.Add(generalGroup);

			// Appearance
			appearanceGroup.SetValue(SettingsGroupView.HeaderTextProperty, Locale_MainSettings.SectionTitle_Appearance);
			appearanceGroup.ControlTemplate = (ControlTemplate)GetStaticResource("SettingsGroupViewTemplate");
			appearanceStack.Spacing = 0d;

			backgroundRow.SetValue(SettingRowNavigation.TextProperty, Locale_MainSettings.Background_ButtonLabel);
			backgroundRow.SetBinding(BaseSettingRowView.CommandProperty, new Binding("ShowBackgroundSettingsCommand", source: this));
			backgroundRow.SetValue(BaseSettingRowView.ShowBottomSeparatorProperty, true);
			appearanceStack.Children.Add(backgroundRow);

			nightModeRow.SetValue(SettingRowNavigation.TextProperty, Locale_MainSettings.Night_Mode);
			nightModeRow.SetBinding(BaseSettingRowView.CommandProperty, new Binding("EditNightModeCommand", source: this));
			nightModeRow.SetValue(BaseSettingRowView.ShowBottomSeparatorProperty, true);
			appearanceStack.Children.Add(nightModeRow);

			systemFontsRow.SetValue(SettingRowSwitch.TextProperty, Locale_MainSettings.UseSystemFonts_SwitchLabel);
			systemFontsRow.SetValue(SettingRowSwitch.DetailHtmlTextProperty, Locale_MainSettings.UseSystemFonts_SwitchLabelDetails);
			systemFontsRow.SetBinding(SettingRowSwitch.IsToggledProperty, new Binding("ApplicationSettings.UseDefaultSystemFonts", BindingMode.TwoWay));
			appearanceStack.Children.Add(systemFontsRow);

			appearanceGroup.Content = appearanceStack;
			mainStack.Children.Add(appearanceGroup);

			// Syncing
			syncingGroup.SetValue(SettingsGroupView.HeaderTextProperty, Locale_MainSettings.SectionTitle_Syncing);
			syncingGroup.ControlTemplate = (ControlTemplate)GetStaticResource("SettingsGroupViewTemplate");
			syncingStack.Padding = new Thickness(13d, 9d, 13d, 12d);

			syncDescriptionLabel.Text = Locale_MainSettings.Device_SyncDescriptionLabel;
			syncingStack.Children.Add(syncDescriptionLabel);

			lastSyncContent.SetValue(LabeledContent.HeaderLabelProperty, Locale_MainSettings.Device_LastSuccessfulSyncOnLabel);
			lastSyncContent.Spacing = (OnPlatform<double>)GetStaticResource("ValueLabeledContentSpacing");
			lastSyncContent.Margin = new Thickness(0d, 5d, 0d, 13d);
			lastSyncLabel.SetBinding(Label.TextProperty, new Binding("ApplicationSettings.LastSuccessfulSyncOnMessage"));
			lastSyncLabel.FontFamily = (string)GetStaticResource("FontFamilyValueRegular");
			lastSyncContent.Children.Add(lastSyncLabel);
			syncingStack.Children.Add(lastSyncContent);

			syncNowButton.Text = Locale_MainSettings.SyncNow_ButtonLabel;
			syncNowButton.SetValue(ButtonSecondary.IsSelectedProperty, true);
			syncNowButton.SetValue(ButtonSecondary.NeverDisplayShadowProperty, true);
			syncNowButton.SetBinding(IsEnabledProperty, new Binding("ApplicationSettings.IsBusySyncing", converter: (IValueConverter)GetStaticResource("InverseBooleanConverter")));
			syncNowButton.SetBinding(Button.CommandProperty, new Binding("SyncNowRelayCommand"));
			syncNowButton.TextTransform = TextTransform.Uppercase;
			syncNowButton.CornerRadius = 8;
			syncingStack.Children.Add(syncNowButton);

			syncingGroup.Content = syncingStack;
			mainStack.Children.Add(syncingGroup);

			// Purchases
			purchasesGroup.SetValue(SettingsGroupView.HeaderTextProperty, Locale_MainSettings.SectionTitle_Purchases);
			purchasesGroup.ControlTemplate = (ControlTemplate)GetStaticResource("SettingsGroupViewTemplate");
			restorePurchasesButton.Text = Locale_PurchaseAddOns.RestorePurchases_Label;
			restorePurchasesButton.SetValue(ButtonSecondary.IsSelectedProperty, true);
			restorePurchasesButton.SetBinding(Button.CommandProperty, new Binding("PurchaseAddOnsViewModel.RestorePreviousPurchasesCommand", source: GetStaticResource("Locator")));
			restorePurchasesButton.CornerRadius = 8;
			restorePurchasesButton.Margin = new Thickness(13d);
			purchasesGroup.Content = restorePurchasesButton;
			mainStack.Children.Add(purchasesGroup);

			// About
			aboutGroup.SetValue(SettingsGroupView.HeaderTextProperty, Locale_MainSettings.SectionTitle_About);
			aboutGroup.ControlTemplate = (ControlTemplate)GetStaticResource("SettingsGroupViewTemplate");
			aboutStack.Spacing = 0d;

			privacyPolicyRow.SetValue(SettingRowNavigation.TextProperty, Locale_MainSettings.About_PrivacyPolicy_Label);
			privacyPolicyRow.SetBinding(BaseSettingRowView.CommandProperty, new Binding("UrlHelper.PrivacyPolicyCommand", source: this));
			privacyPolicyRow.SetValue(BaseSettingRowView.ShowBottomSeparatorProperty, true);
			aboutStack.Children.Add(privacyPolicyRow);

			termsOfServiceRow.SetValue(SettingRowNavigation.TextProperty, Locale_MainSettings.About_TermsOfService_Label);
			termsOfServiceRow.SetBinding(BaseSettingRowView.CommandProperty, new Binding("UrlHelper.TermsOfServiceCommand", source: this));
			aboutStack.Children.Add(termsOfServiceRow);

			aboutGroup.Content = aboutStack;
			mainStack.Children.Add(aboutGroup);

			// Footer
			footerGrid.ColumnSpacing = 20d;
			footerGrid.HorizontalOptions = LayoutOptions.Center;
			footerGrid.ColumnDefinitions = new ColumnDefinitionCollection
			{
				new ColumnDefinition { Width = GridLength.Auto },
				new ColumnDefinition { Width = GridLength.Auto },
				new ColumnDefinition { Width = GridLength.Auto },
			};

			leftHeartLabel.Text = "💕";
			leftHeartLabel.VerticalOptions = LayoutOptions.Center;
			footerGrid.Children.Add(leftHeartLabel);

			craftedLabel.Margin = new Thickness(0d, 22d);
			craftedLabel.SetDynamicResource(Label.TextColorProperty, "ColorValueText");
			craftedLabel.SetDynamicResource(Label.FontFamilyProperty, "FontFamilyLabelMedium");
			craftedLabel.SetValue(Label.FontSizeProperty, (double)global::DalbeTro.Common.Constants.FontSize.Medium);
			Grid.SetColumn(craftedLabel, 1);
			craftedLabel.SetValue(Label.TextProperty, "<b>Designed</b> and <b>Crafted</b><br> with <b>Lots of Love</b> for<br> <b>You & Your Family</b>");
			craftedLabel.SetValue(Label.HorizontalTextAlignmentProperty, TextAlignment.Center);
			footerGrid.Children.Add(craftedLabel);

			Grid.SetColumn(rightHeartLabel, 2);
			rightHeartLabel.VerticalOptions = LayoutOptions.Center;
			rightHeartLabel.VerticalTextAlignment = TextAlignment.Center;
			rightHeartLabel.Text = "💕";
			rightHeartLabel.RotationY = 180d;
			footerGrid.Children.Add(rightHeartLabel);

			mainStack.Children.Add(footerGrid);

			scrollView.Content = mainStack;
			Content = scrollView;
		}

		private static void RegisterElementName(INameScope nameScope, string name, Element element)
		{
			nameScope.RegisterName(name, element);
			// An existing StyleId is kept; only a null one takes the registered name.
			if (element.StyleId == null)
			{
				element.StyleId = name;
			}
		}

		/// <summary>
		/// Page resources win over application resources; a key found in neither throws
		/// KeyNotFoundException.
		/// </summary>
		private object GetStaticResource(string key)
		{
			// Resources may be null, in which case the lookup goes straight to application
			// resources.
			if (Resources != null && Resources.TryGetValue(key, out var value))
			{
				return value;
			}
			if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
			{
				return value;
			}
			throw new KeyNotFoundException($"StaticResource not found for key {key}");
		}
	}
}
