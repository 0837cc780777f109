/*
 * Builds the list-cell template for the bottle-feeding statistics card and resolves the resources
 * it needs. Each cell is a StatSummaryItemView bound to its item, holding a two-column grid:
 * bottle count on the left, daily amount on the right, each with a caption and a chart beneath.
 * Resource lookups run when each cell is created, not when the template is built, so they use the
 * panel's parent chain at that time.
 */
using FenraVel.Common.Services;
using FenraVel.Resx.Main;
using DalbeTro.Common.CustomControls;
using DalbeTro.Common.CustomControls.Base;
using DalbeTro.Pages.MainPage.Parts.StatParts;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DalbeTro.Pages.MainPage
{
	[XamlFilePath("Pages\\MainPage\\StatSummaryPanel.xaml")]
	public partial class StatSummaryPanel : Grid
	{
		private DataTemplate CreateBottleFeedingStatTemplate()
		{
			// The factory runs once per realized cell, so each item gets its own view tree and
			// bindings.
			return new DataTemplate(() =>
			{
				var itemView = new StatSummaryItemView
				{
					ControlTemplate = (ControlTemplate)FindStaticResource("StatItemTemplate"),
					BP_IconSource = (ImageSource)((IMarkupExtension)new ImageResourceExtension
					{
						Source = GlobalConstants.IconPaths.DailyActivities.BottleFeeding
					}).ProvideValue(null)
				};
				// The "." path hands the whole bound item to the card view.
				itemView.SetBinding(StatSummaryItemView.BP_StatItemProperty, ".");

				// Row 0 holds values, row 1 captions and row 2 the charts at a fixed 75-unit
				// height.
				var statGrid = new Grid
				{
					ColumnSpacing = 0,
					RowSpacing = 0,
					RowDefinitions =
					{
						new RowDefinition { Height = GridLength.Auto },
						new RowDefinition { Height = GridLength.Auto },
						new RowDefinition { Height = new GridLength(75) }
					},
					ColumnDefinitions =
					{
						new ColumnDefinition { Width = GridLength.Star },
						new ColumnDefinition { Width = GridLength.Star }
					}
				};

				// With no row or column set, this lands in row 0, column 0.
				var totalLabel = new cLabel();
				totalLabel.SetBinding(Label.TextProperty, "TotalBottlesPerDay");
				totalLabel.Style = (Style)FindStaticResource("ValueLabelStyle");
				statGrid.Children.Add(totalLabel);

				var totalHeader = new FieldHeaderLabel { Text = Locale_StatSummary.BottleFeeding_Total };
				Grid.SetRow(totalHeader, 1);
				totalHeader.Style = (Style)FindStaticResource("CardLabelStyle");
				statGrid.Children.Add(totalHeader);

				var dailyAmountLabel = new cLabel();
				Grid.SetColumn(dailyAmountLabel, 1);
				dailyAmountLabel.SetBinding(Label.TextProperty, "DailyAmount");
				dailyAmountLabel.Style = (Style)FindStaticResource("ValueLabelStyle");
				statGrid.Children.Add(dailyAmountLabel);

				var metricHeader = new FieldHeaderLabel { Text = Locale_StatSummary.BottleFeeding_AmountPerDay_Metric };
				Grid.SetRow(metricHeader, 1);
				Grid.SetColumn(metricHeader, 1);
				metricHeader.Style = (Style)FindStaticResource("CardLabelStyle");
				// The metric and non-metric captions share one cell; this one shows when UseMetric
				// is true.
				metricHeader.SetBinding(VisualElement.IsVisibleProperty, "UseMetric");
				statGrid.Children.Add(metricHeader);

				var nonMetricHeader = new FieldHeaderLabel { Text = Locale_StatSummary.BottleFeeding_AmountPerDay_NonMetric };
				Grid.SetRow(nonMetricHeader, 1);
				Grid.SetColumn(nonMetricHeader, 1);
				nonMetricHeader.Style = (Style)FindStaticResource("CardLabelStyle");
				// The same UseMetric value is passed through the InverseBooleanConverter resource
				// for the alternate caption.
				nonMetricHeader.SetBinding(VisualElement.IsVisibleProperty,
					new Binding("UseMetric", converter: (IValueConverter)FindStaticResource("InverseBooleanConverter")));
				statGrid.Children.Add(nonMetricHeader);

				var bottlesChart = new StatChartView();
				Grid.SetRow(bottlesChart, 2);
				// A dynamic resource keeps following the key if it changes, unlike the one-time
				// lookups.
				bottlesChart.SetDynamicResource(TemplatedView.ControlTemplateProperty, "StatChartTemplate");
				bottlesChart.SetBinding(StatChartView.ItemSourceProperty, "BottlesPerDay");
				statGrid.Children.Add(bottlesChart);

				var amountsChart = new StatChartView();
				Grid.SetRow(amountsChart, 2);
				Grid.SetColumn(amountsChart, 1);
				amountsChart.SetDynamicResource(TemplatedView.ControlTemplateProperty, "StatChartTemplate");
				amountsChart.SetBinding(StatChartView.ItemSourceProperty, "DailyAmounts");
				statGrid.Children.Add(amountsChart);

				itemView.Content = statGrid;
				return new ViewCell { View = itemView };
			});
		}

		/// <summary>
		/// Walks from this panel up through its parents; the nearest element whose resources
		/// contain the key wins. If nothing matches, it returns null, and the callers' casts then
		/// yield null.
		/// </summary>
		private object FindStaticResource(string key)
		{
			for (Element element = this; element != null; element = element.Parent)
			{
				if (element is VisualElement visual && visual.Resources != null && visual.Resources.TryGetValue(key, out var value))
					return value;
				if (element is Application app && app.Resources != null && app.Resources.TryGetValue(key, out var appValue))
					return appValue;
			}

			// This fallback covers a panel not yet attached to a tree that reaches the
			// application.
			if (Application.Current != null && Application.Current.Resources != null && Application.Current.Resources.TryGetValue(key, out var currentValue))
				return currentValue;

			return null;
		}
	}
}
