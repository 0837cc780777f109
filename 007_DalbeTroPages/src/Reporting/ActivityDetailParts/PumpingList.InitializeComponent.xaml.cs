using DalbeTro.Common;
using DalbeTro.Common.CustomControls;
using DalbeTro.Common.CustomControls.Base;
using DalbeTro.Common.CustomControls.FontAwesome;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace DalbeTro.Pages.Reporting.ActivityDetailParts
{
	public partial class PumpingList : Grid
	{
		/// <summary>
		/// Builds the pumping report grid in code; template-loading types DetailItemTemplate and
		/// SummaryItemTemplate are used as they stand.
		/// </summary>
		private void InitializeComponent() {
			var nameScope = global::Xamarin.Forms.Internals.NameScope.GetNameScope (this) ?? new global::Xamarin.Forms.Internals.NameScope();
			global::Xamarin.Forms.Internals.NameScope.SetNameScope (this, nameScope);
			nameScope.RegisterName ("DateLabel", DateLabel = new global::DalbeTro.Common.CustomControls.SubtleLabel ());
			if (((Xamarin.Forms.Element)DateLabel).StyleId == null)
				((Xamarin.Forms.Element)DateLabel).StyleId = "DateLabel";
			nameScope.RegisterName ("AmountPanel", AmountPanel = new global::Xamarin.Forms.Grid ());
			if (((Xamarin.Forms.Element)AmountPanel).StyleId == null)
				((Xamarin.Forms.Element)AmountPanel).StyleId = "AmountPanel";
			nameScope.RegisterName ("AmountHeaderLabel", AmountHeaderLabel = new global::DalbeTro.Common.CustomControls.SubtleLabel ());
			if (((Xamarin.Forms.Element)AmountHeaderLabel).StyleId == null)
				((Xamarin.Forms.Element)AmountHeaderLabel).StyleId = "AmountHeaderLabel";
			this.Resources = new global::Xamarin.Forms.ResourceDictionary ();
			this.Resources.Add ("DateColumnWidth", new GridLength (90));
			this.Resources.Add ("LineHeightRequest", 30.0);
			var style0 = new Style (typeof(global::DalbeTro.Common.CustomControls.Base.cLabel));
			var setter0 = new Setter {
				Property = Xamarin.Forms.Label.HorizontalTextAlignmentProperty,
				Value = TextAlignment.Center
			};
			style0.Setters.Add (setter0);
			var setter1 = new Setter {
				Property = global::Xamarin.Forms.View.HorizontalOptionsProperty,
				Value = LayoutOptions.Center
			};
			style0.Setters.Add (setter1);
			var setter2 = new Setter {
				Property = global::Xamarin.Forms.View.VerticalOptionsProperty,
				Value = LayoutOptions.Center
			};
			style0.Setters.Add (setter2);
			var setter3 = new global::Xamarin.Forms.Setter {
				Property = global::Xamarin.Forms.Label.FontFamilyProperty,
				Value = new DynamicResource ("FontFamilyValueRegular")
			};
			style0.Setters.Add (setter3);
			this.Resources.Add ("ValueLabelStyle", style0);
			var style1 = new Style (typeof(global::DalbeTro.Common.CustomControls.Base.cLabel));
			style1.BasedOn = (Style)this.Resources["ValueLabelStyle"];
			var setter4 = new Setter {
				Property = Xamarin.Forms.Label.FontSizeProperty,
				Value = Constants.FontSize.ExtraSmall
			};
			style1.Setters.Add (setter4);
			this.Resources.Add ("SummaryLabelStyle", style1);
			{
				var dt = new DataTemplate ();
				((IDataTemplate)dt).LoadTemplate = new DetailItemTemplate {
					parentValues = new object[] { dt, this.Resources, this },
					root = this
				}.LoadDataTemplate;
				this.Resources.Add ("Detail_ItemTemplate", dt);
			}
			{
				var dt = new DataTemplate ();
				((IDataTemplate)dt).LoadTemplate = new SummaryItemTemplate {
					parentValues = new object[] { dt, this.Resources, this },
					root = this
				}.LoadDataTemplate;
				this.Resources.Add ("Summary_ItemTemplate", dt);
			}
			this.SetBinding (global::Xamarin.Forms.BindableObject.BindingContextProperty, new global::Xamarin.Forms.Binding ("PumpingViewModelPart"));
			this.RowDefinitions.Add (new RowDefinition { Height = GridLength.Auto });
			this.RowDefinitions.Add (new RowDefinition { Height = GridLength.Star });
			this.RowDefinitions.Add (new RowDefinition { Height = GridLength.Auto });
			this.SetValue (global::Xamarin.Forms.Grid.ColumnSpacingProperty, 0.0);
			this.SetValue (global::Xamarin.Forms.Grid.RowSpacingProperty, 0.0);

			var headerGrid = new Grid {
				ColumnSpacing = 0.0,
				Margin = new Thickness (16, 0, 16, 1)
			};
			headerGrid.ColumnDefinitions.Add (new ColumnDefinition { Width = (GridLength)this.Resources["DateColumnWidth"] });
			headerGrid.ColumnDefinitions.Add (new ColumnDefinition { Width = new GridLength (1.5, GridUnitType.Star) });
			headerGrid.ColumnDefinitions.Add (new ColumnDefinition { Width = new GridLength (8.5, GridUnitType.Star) });
			headerGrid.ColumnDefinitions.Add (new ColumnDefinition { Width = new GridLength (4, GridUnitType.Star) });
			DateLabel.Text = FenraVel.Resx.Reporting.Locale_Reporting_Shared.DateHeaderLabel;
			DateLabel.VerticalOptions = LayoutOptions.End;
			DateLabel.FontSize = Constants.FontSize.ExtraSmall;
			DateLabel.FontAttributes = FontAttributes.Bold;
			DateLabel.CharacterSpacing = 1;
			headerGrid.Children.Add (DateLabel);

			var chevronLabel = new FontAwesomeIconLabel {
				Text = "\uE00E",
				FontAwesomeFontFamily = FontAwesomeFontFamilyEnum.Custom,
				HorizontalOptions = LayoutOptions.Center,
				VerticalOptions = LayoutOptions.End
			};
			chevronLabel.SetDynamicResource (Label.TextColorProperty, "ColorHeaderLabel");
			chevronLabel.FontSize = 20;
			headerGrid.Children.Add (chevronLabel, 1, 0);

			AmountPanel.VerticalOptions = LayoutOptions.EndAndExpand;
			AmountPanel.RowSpacing = 0.0;
			AmountPanel.ColumnSpacing = 0.0;
			AmountPanel.ColumnDefinitions.Add (new ColumnDefinition { Width = new GridLength (5, GridUnitType.Star) });
			AmountPanel.ColumnDefinitions.Add (new ColumnDefinition { Width = new GridLength (4, GridUnitType.Star) });
			AmountPanel.ColumnDefinitions.Add (new ColumnDefinition { Width = new GridLength (5, GridUnitType.Star) });
			AmountPanel.RowDefinitions.Add (new RowDefinition { Height = GridLength.Auto });
			AmountPanel.RowDefinitions.Add (new RowDefinition { Height = GridLength.Auto });
			AmountHeaderLabel.Text = FenraVel.Resx.Reporting.Locale_ActivityDetail.Pumping_Amount_Section_HeaderLabel;
			AmountHeaderLabel.HorizontalTextAlignment = TextAlignment.Center;
			AmountHeaderLabel.VerticalOptions = LayoutOptions.Start;
			AmountHeaderLabel.HorizontalOptions = LayoutOptions.Center;
			AmountHeaderLabel.FontSize = Constants.FontSize.ExtraSmall;
			AmountHeaderLabel.FontAttributes = FontAttributes.Bold;
			AmountHeaderLabel.CharacterSpacing = 1;
			AmountPanel.Children.Add (AmountHeaderLabel, 0, 3, 0, 1);
			var leftAmountLabel = new global::DalbeTro.Common.CustomControls.SubtleLabel {
				Text = FenraVel.Resx.Reporting.Locale_ActivityDetail.Pumping_LeftAmount_HeaderLabel,
				HorizontalTextAlignment = TextAlignment.Center,
				VerticalOptions = LayoutOptions.End,
				HorizontalOptions = LayoutOptions.Center,
				FontSize = Constants.FontSize.ExtraSmall,
				FontAttributes = FontAttributes.Bold,
				CharacterSpacing = 1
			};
			AmountPanel.Children.Add (leftAmountLabel, 0, 1);
			var rightAmountLabel = new global::DalbeTro.Common.CustomControls.SubtleLabel {
				Text = FenraVel.Resx.Reporting.Locale_ActivityDetail.Pumping_RightAmount_HeaderLabel,
				HorizontalTextAlignment = TextAlignment.Center,
				VerticalOptions = LayoutOptions.End,
				HorizontalOptions = LayoutOptions.Center,
				FontSize = Constants.FontSize.ExtraSmall,
				FontAttributes = FontAttributes.Bold,
				CharacterSpacing = 1
			};
			AmountPanel.Children.Add (rightAmountLabel, 1, 1);
			var totalAmountLabel = new global::DalbeTro.Common.CustomControls.SubtleLabel {
				Text = FenraVel.Resx.Reporting.Locale_ActivityDetail.Pumping_TotalAmount_HeaderLabel,
				HorizontalTextAlignment = TextAlignment.Center,
				VerticalOptions = LayoutOptions.End,
				HorizontalOptions = LayoutOptions.Center,
				FontSize = Constants.FontSize.ExtraSmall,
				FontAttributes = FontAttributes.Bold,
				CharacterSpacing = 1
			};
			AmountPanel.Children.Add (totalAmountLabel, 2, 1);
			headerGrid.Children.Add (AmountPanel, 2, 0);

			var avgLengthLabel = new global::DalbeTro.Common.CustomControls.SubtleLabel {
				Text = FenraVel.Resx.Reporting.Locale_ActivityDetail.Pumping_AvgLengthPerDay_HeaderLabel,
				HorizontalTextAlignment = TextAlignment.Center,
				VerticalOptions = LayoutOptions.End,
				HorizontalOptions = LayoutOptions.CenterAndExpand,
				FontSize = Constants.FontSize.ExtraSmall,
				FontAttributes = FontAttributes.Bold,
				CharacterSpacing = 1
			};
			headerGrid.Children.Add (avgLengthLabel, 3, 0);
			this.Children.Add (headerGrid);

			var historyList = new global::DalbeTro.Common.CustomControls.Base.cListView ();
			historyList.SetBinding (ListView.ItemsSourceProperty, new global::Xamarin.Forms.Binding ("HistoryList"));
			historyList.ItemTemplate = (DataTemplate)this.Resources["Detail_ItemTemplate"];
			historyList.HasUnevenRows = true;
			historyList.SetDynamicResource (ListView.SeparatorColorProperty, "ColorSecondaryUnselected");
			historyList.SetValue (global::Xamarin.Forms.PlatformConfiguration.iOSSpecific.ListView.SeparatorStyleProperty, global::Xamarin.Forms.PlatformConfiguration.iOSSpecific.SeparatorStyle.FullWidth);
			historyList.VerticalOptions = LayoutOptions.FillAndExpand;
			historyList.BackgroundColor = Color.Transparent;
			this.Children.Add (historyList, 0, 1);

			var summaryList = new global::DalbeTro.Common.CustomControls.Base.cListView ();
			summaryList.SetBinding (ListView.ItemsSourceProperty, new global::Xamarin.Forms.Binding ("TotalAndAverageList"));
			summaryList.ItemTemplate = (DataTemplate)this.Resources["Summary_ItemTemplate"];
			summaryList.BackgroundColor = Color.Transparent;
			summaryList.HasUnevenRows = true;
			summaryList.SetDynamicResource (ListView.SeparatorColorProperty, "ColorSecondaryUnselected");
			summaryList.SetValue (global::Xamarin.Forms.PlatformConfiguration.iOSSpecific.ListView.SeparatorStyleProperty, global::Xamarin.Forms.PlatformConfiguration.iOSSpecific.SeparatorStyle.FullWidth);
			summaryList.VerticalOptions = LayoutOptions.End;
			summaryList.HeightRequest = 90;
			this.Children.Add (summaryList, 0, 2);
		}
	}
}
