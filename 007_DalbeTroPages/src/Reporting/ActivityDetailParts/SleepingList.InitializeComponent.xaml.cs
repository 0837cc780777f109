/*
 * Builds the sleeping report panel in code. Styles, templates and a converter go into Resources
 * before the grid binds to SleepingViewModelPart. The header's night-sleep and nap groups, the
 * daily history list and the fixed-height summary list then fill its three rows. CreateHeaderLabel
 * gives every caption the same bold small text and places it in a group's sub-grid.
 */
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using FenraVel.Resx.Reporting;
using DalbeTro.Common;
using DalbeTro.Common.CustomControls;
using DalbeTro.Common.CustomControls.Base;
using DalbeTro.Common.Resources.Converters;
using iOSSpecific = Xamarin.Forms.PlatformConfiguration.iOSSpecific;

namespace DalbeTro.Pages.Reporting.ActivityDetailParts
{
	public partial class SleepingList : Grid
	{
		/// <summary>
		/// Builds the panel in code: header row sized to content, daily list takes remaining
		/// height, summary list is pinned at the bottom with a fixed 90 height.
		/// </summary>
		private void InitializeComponent()
		{
			var dateColumnWidth = new GridLength(90);
			const double lineHeightRequest = 30d;

			var valueLabelStyle = new Style(typeof(cLabel));
			valueLabelStyle.Setters.Add(new Setter { Property = Label.HorizontalTextAlignmentProperty, Value = TextAlignment.Center });
			valueLabelStyle.Setters.Add(new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.Center });
			valueLabelStyle.Setters.Add(new Setter { Property = View.VerticalOptionsProperty, Value = LayoutOptions.Center });
			valueLabelStyle.Setters.Add(new Setter { Property = Label.FontFamilyProperty, Value = new DynamicResource("FontFamilyValueRegular") });

			var summaryLabelStyle = new Style(typeof(cLabel)) { BasedOn = valueLabelStyle };
			summaryLabelStyle.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = Constants.FontSize.ExtraSmall });

			var boxViewStyle = new Style(typeof(BoxView));
			boxViewStyle.Setters.Add(new Setter { Property = VisualElement.HeightRequestProperty, Value = lineHeightRequest });

			var detailItemTemplate = new DataTemplate(LoadDetailItemTemplate);
			var summaryItemTemplate = new DataTemplate(LoadSummaryItemTemplate);

			Resources = new ResourceDictionary();
			Resources.Add("SecondsToFormattedStringRoundedToMinuteConverter", new SecondsToFormattedStringRoundedToMinuteConverter());
			Resources.Add("DateColumnWidth", dateColumnWidth);
			Resources.Add("LineHeightRequest", lineHeightRequest);
			Resources.Add("ValueLabelStyle", valueLabelStyle);
			Resources.Add("SummaryLabelStyle", summaryLabelStyle);
			Resources.Add(boxViewStyle);
			Resources.Add("Detail_ItemTemplate", detailItemTemplate);
			Resources.Add("Summary_ItemTemplate", summaryItemTemplate);

			SetBinding(BindingContextProperty, new Binding("SleepingViewModelPart"));
			RowDefinitions = new RowDefinitionCollection
			{
				new RowDefinition { Height = GridLength.Auto },
				new RowDefinition { Height = GridLength.Star },
				new RowDefinition { Height = GridLength.Auto }
			};
			ColumnSpacing = 0;
			RowSpacing = 0;

			var headerGrid = new Grid { ColumnSpacing = 0, Margin = new Thickness(16, 0, 16, 0) };
			headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = dateColumnWidth });
			headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(4, GridUnitType.Star) });
			headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) });

			headerGrid.Children.Add(new SubtleLabel
			{
				Text = Locale_Reporting_Shared.DateHeaderLabel,
				VerticalOptions = LayoutOptions.End,
				FontSize = Constants.FontSize.ExtraSmall,
				FontAttributes = FontAttributes.Bold,
				CharacterSpacing = 1
			});

			var nightSleepGrid = new Grid { VerticalOptions = LayoutOptions.EndAndExpand, RowSpacing = 0, ColumnSpacing = 0 };
			SetColumn(nightSleepGrid, 1);
			nightSleepGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(5, GridUnitType.Star) });
			nightSleepGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(4, GridUnitType.Star) });
			nightSleepGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(5, GridUnitType.Star) });
			nightSleepGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
			nightSleepGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
			nightSleepGrid.Children.Add(CreateHeaderLabel(Locale_ActivityDetail.Sleeping_NightSleepSection_HeaderLabel, 0, 0, 3, LayoutOptions.Start));
			nightSleepGrid.Children.Add(CreateHeaderLabel(Locale_ActivityDetail.Sleeping_NightSleep_TotalMinutes_HeaderLabel, 0, 1, 1, LayoutOptions.End));
			nightSleepGrid.Children.Add(CreateHeaderLabel(Locale_ActivityDetail.Sleeping_NightSleep_NumInterruptions_HeaderLabel, 1, 1, 1, LayoutOptions.End));
			nightSleepGrid.Children.Add(CreateHeaderLabel(Locale_ActivityDetail.Sleeping_NightSleep_TotalInterruptions_HeaderLabel, 2, 1, 1, LayoutOptions.End));
			headerGrid.Children.Add(nightSleepGrid);

			var napGrid = new Grid { VerticalOptions = LayoutOptions.Fill, RowSpacing = 0, ColumnSpacing = 0 };
			SetColumn(napGrid, 2);
			napGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1.5, GridUnitType.Star) });
			napGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(3, GridUnitType.Star) });
			napGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
			napGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
			napGrid.Children.Add(CreateHeaderLabel(Locale_ActivityDetail.Sleeping_NapSection_HeaderLabel, 0, 0, 2, LayoutOptions.Start));
			napGrid.Children.Add(CreateHeaderLabel(Locale_ActivityDetail.Sleeping_Nap_Count_HeaderLabel, 0, 1, 1, LayoutOptions.End));
			napGrid.Children.Add(CreateHeaderLabel(Locale_ActivityDetail.Sleeping_Nap_Total_HeaderLabel, 1, 1, 1, LayoutOptions.End));
			headerGrid.Children.Add(napGrid);

			Children.Add(headerGrid);

			var historyListView = new cListView
			{
				ItemTemplate = detailItemTemplate,
				HasUnevenRows = true,
				VerticalOptions = LayoutOptions.FillAndExpand,
				BackgroundColor = Color.Transparent
			};
			SetRow(historyListView, 1);
			historyListView.SetBinding(ListView.ItemsSourceProperty, "HistoryList");
			historyListView.SetDynamicResource(ListView.SeparatorColorProperty, "ColorSecondaryUnselected");
			historyListView.SetValue(iOSSpecific.ListView.SeparatorStyleProperty, iOSSpecific.SeparatorStyle.FullWidth);
			Children.Add(historyListView);

			var summaryListView = new cListView
			{
				ItemTemplate = summaryItemTemplate,
				BackgroundColor = Color.Transparent,
				HasUnevenRows = true,
				VerticalOptions = LayoutOptions.End,
				HeightRequest = 90
			};
			SetRow(summaryListView, 2);
			summaryListView.SetBinding(ListView.ItemsSourceProperty, "TotalAndAverageList");
			summaryListView.SetDynamicResource(ListView.SeparatorColorProperty, "ColorSecondaryUnselected");
			summaryListView.SetValue(iOSSpecific.ListView.SeparatorStyleProperty, iOSSpecific.SeparatorStyle.FullWidth);
			Children.Add(summaryListView);
		}

		/// <summary>
		/// Arguments are column before row, so (0, 1, 1) means column 0, row 1.
		/// </summary>
		private static SubtleLabel CreateHeaderLabel(string text, int column, int row, int columnSpan, LayoutOptions verticalOptions)
		{
			var label = new SubtleLabel
			{
				Text = text,
				HorizontalTextAlignment = TextAlignment.Center,
				VerticalOptions = verticalOptions,
				HorizontalOptions = LayoutOptions.Center,
				FontSize = Constants.FontSize.ExtraSmall,
				FontAttributes = FontAttributes.Bold,
				CharacterSpacing = 1
			};
			// These attached Grid properties take effect only once the label is added to a grid's
			// Children, which the caller does right after.
			SetColumn(label, column);
			SetRow(label, row);
			// Section titles pass a span covering every sub-column so they center over the whole
			// group.
			SetColumnSpan(label, columnSpan);
			return label;
		}
	}
}
