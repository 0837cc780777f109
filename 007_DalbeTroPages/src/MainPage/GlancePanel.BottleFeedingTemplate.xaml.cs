/*
 * Builds, in code, the list cell for a bottle-feeding entry of the glance panel: a ViewCell
 * wrapping a GlanceItemView whose content is a three-row grid of totals headers, values and
 * per-feeding parts, all bound to the cell's item. Templates, styles and converters come from
 * FindResource, which searches parentValues first and then the application resources.
 * LoadDataTemplate returns the finished cell typed as object.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Collections.Generic;
using FenraVel.Common.Services;
using FenraVel.Resx.Main;
using FenraVel.Resx.DailyActivity.BottleFeeding;
using DalbeTro.Common.CustomControls;
using DalbeTro.Common.CustomControls.Base;
using DalbeTro.Pages.MainPage.Parts;

namespace DalbeTro.Pages.MainPage
{
	public partial class GlancePanel : Grid
	{
		private sealed partial class GlanceItemTemplateLoader
		{
			internal object LoadDataTemplate()
			{
				var cell = new ViewCell();

				var itemView = new GlanceItemView();
				// The control template and the styles and converter looked up below must exist in
				// some reachable resource dictionary, or FindResource throws while the cell is
				// being built.
				itemView.ControlTemplate = (ControlTemplate)FindResource("GlanceItemTemplate");
				// Binding "." hands the whole list item to the view as its glance item, while the
				// child bindings below resolve paths such as SummaryFeedingGroup.Count against
				// that same inherited binding context.
				itemView.SetBinding(GlanceItemView.BP_GlanceItemProperty, new Binding("."));
				// The markup extension is called directly with a null service provider to turn the
				// icon path into an ImageSource outside XAML.
				itemView.BP_IconSource = (ImageSource)((IMarkupExtension)new ImageResourceExtension
				{
					Source = GlobalConstants.IconPaths.DailyActivities.BottleFeeding
				}).ProvideValue(null);

				var contentGrid = new Grid { RowSpacing = 0d };
				contentGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
				contentGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
				contentGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

				// Two equal star columns put count on the left and amount on the right, each as a
				// header over a value; this panel has no visibility binding, so it shows whatever
				// IsSingleGroup is.
				var singleGroupTotalsPanel = new Grid { RowSpacing = 0d, StyleId = "SingleGroupTotalsPanel" };
				singleGroupTotalsPanel.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
				singleGroupTotalsPanel.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
				singleGroupTotalsPanel.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
				singleGroupTotalsPanel.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

				var countLabel = new FieldHeaderLabel { Text = Locale_Glance.TotalCount_Label, StyleId = "CountLabel" };
				singleGroupTotalsPanel.Children.Add(countLabel);

				var count = new cLabel { StyleId = "Count" };
				Grid.SetRow(count, 1);
				count.SetBinding(Label.TextProperty, new Binding("SummaryFeedingGroup.Count"));
				count.Style = (Style)FindResource("ValueLabelStyle");
				singleGroupTotalsPanel.Children.Add(count);

				var amountLabel = new FieldHeaderLabel { Text = Locale_Glance.TotalAmount_Label, StyleId = "AmountLabel" };
				Grid.SetColumn(amountLabel, 1);
				singleGroupTotalsPanel.Children.Add(amountLabel);

				var amount = new cLabel { StyleId = "Amount" };
				Grid.SetRow(amount, 1);
				Grid.SetColumn(amount, 1);
				amount.SetBinding(Label.TextProperty, new Binding("SummaryFeedingGroup.AmountFormatted"));
				amount.Style = (Style)FindResource("ValueLabelStyle");
				singleGroupTotalsPanel.Children.Add(amount);

				contentGrid.Children.Add(singleGroupTotalsPanel);

				var multipleGroupsTotalsPanel = new Grid
				{
					Margin = new Thickness(0d, 4d, 0d, 0d),
					StyleId = "MultipleGroupsTotalsPanel"
				};
				Grid.SetRow(multipleGroupsTotalsPanel, 1);
				// The inverse converter shows this header row only when IsSingleGroup is false, so
				// a single-group item shows just the totals panel.
				multipleGroupsTotalsPanel.SetBinding(VisualElement.IsVisibleProperty,
					new Binding("IsSingleGroup", converter: (IValueConverter)FindResource("InverseBooleanConverter")));
				multipleGroupsTotalsPanel.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
				multipleGroupsTotalsPanel.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

				var contentsLabel = new FieldHeaderLabel { Text = Locale_BottleFeeding.ContentsLabel };
				multipleGroupsTotalsPanel.Children.Add(contentsLabel);

				var amountShortLabel = new FieldHeaderLabel { Text = Locale_Glance.TotalAmount_ShortLabel };
				Grid.SetColumn(amountShortLabel, 1);
				multipleGroupsTotalsPanel.Children.Add(amountShortLabel);

				contentGrid.Children.Add(multipleGroupsTotalsPanel);

				var bottleFeedings = new cItemsControl<BottleFeedingGlancePart>();
				Grid.SetRow(bottleFeedings, 2);
				// Uses the same IsSingleGroup rule as the header row above, so the per-feeding
				// list and its headers appear or hide together.
				bottleFeedings.SetBinding(VisualElement.IsVisibleProperty,
					new Binding("IsSingleGroup", converter: (IValueConverter)FindResource("InverseBooleanConverter")));
				bottleFeedings.SetBinding(cItemsControl<BottleFeedingGlancePart>.ItemsSourceProperty, new Binding("BottleFeedings"));
				bottleFeedings.SetValue(Grid.RowSpacingProperty, 0d);
				contentGrid.Children.Add(bottleFeedings);

				itemView.Content = contentGrid;
				cell.View = itemView;
				return cell;
			}

			private object FindResource(string key)
			{
				// Entries are tried in order and the first element whose Resources holds the key
				// wins; entries that are not VisualElements, or have no resources, are skipped.
				foreach (object parent in parentValues)
				{
					if (parent is VisualElement element && element.Resources != null && element.Resources.TryGetValue(key, out object value))
						return value;
				}

				// Application resources are only the fallback, and a key found in neither place
				// raises KeyNotFoundException naming the key instead of returning null.
				if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out object appValue))
					return appValue;

				throw new KeyNotFoundException($"StaticResource not found for key {key}");
			}
		}
	}
}
