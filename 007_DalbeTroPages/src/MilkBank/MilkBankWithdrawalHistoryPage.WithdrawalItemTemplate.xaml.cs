/*
 * Builds in code the data template for each row of the withdrawal history: a three-column grid
 * with a thin separator on top, amount, deposit date and expiry date side by side in the second
 * row, and an optional item label across the third. Each value binds to a property under
 * InventoryItemForDisplay on the row's binding context, through converters looked up by key. The
 * helpers give every cell the same header spacing, margin and value font.
 */
using FenraVel.Resx.MilkBank;
using DalbeTro.Common;
using DalbeTro.Common.CustomControls;
using DalbeTro.Common.CustomControls.Base;
using Xamarin.Forms;

namespace DalbeTro.Pages.MilkBank
{
	public partial class MilkBankWithdrawalHistoryPage : DalbeTro.Common.CustomControls.Base.cBasePage
	{
		private DataTemplate CreateWithdrawalItemTemplate(string amountPath = "InventoryItemForDisplay.DepositAmount")
		{
			// The factory runs once per created row, so each row gets its own grid and the
			// converter lookups happen at that point rather than when the template is built.
			return new DataTemplate(() =>
			{
				var grid = new Grid
				{
					RowSpacing = 0,
					ColumnSpacing = 0,
					RowDefinitions =
					{
						new RowDefinition { Height = GridLength.Auto },
						new RowDefinition { Height = GridLength.Auto },
						new RowDefinition { Height = GridLength.Auto }
					},
					ColumnDefinitions =
					{
						new ColumnDefinition { Width = GridLength.Star },
						new ColumnDefinition { Width = GridLength.Star },
						new ColumnDefinition { Width = GridLength.Star }
					}
				};

				var separator = new BoxView
				{
					HeightRequest = 0.5,
					Margin = new Thickness(0, 3, 11, 0),
					Opacity = 0.7
				};
				separator.SetDynamicResource(BoxView.ColorProperty, "ColorTertiaryFill");
				// No row is set, so the separator stays in row 0 and spans all three columns.
				Grid.SetColumnSpan(separator, 3);
				grid.Children.Add(separator);

				var amountContent = CreateLabeledContent(Locale_MilkBank_Shared.Amount_Label);
				Grid.SetRow(amountContent, 1);

				// Two labels bind the same amount and differ only in the converter parameter.
				// Their visibility comes from IsMetric and from its inverse, so for a true or
				// false value exactly one of them shows.
				var metricAmountLabel = CreateValueLabel();
				metricAmountLabel.SetBinding(Label.TextProperty, new Binding(amountPath,
					converter: (IValueConverter)FindStaticResource("LiquidAmountToFormattedStringConverter"),
					converterParameter: Constants.TrueValue));
				metricAmountLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("InventoryItemForDisplay.IsMetric"));
				amountContent.Children.Add(metricAmountLabel);

				var imperialAmountLabel = CreateValueLabel();
				imperialAmountLabel.SetBinding(Label.TextProperty, new Binding(amountPath,
					converter: (IValueConverter)FindStaticResource("LiquidAmountToFormattedStringConverter"),
					converterParameter: Constants.FalseValue));
				// The inverse converter makes this label visible when IsMetric is false.
				imperialAmountLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("InventoryItemForDisplay.IsMetric",
					converter: (IValueConverter)FindStaticResource("InverseBooleanConverter")));
				amountContent.Children.Add(imperialAmountLabel);

				grid.Children.Add(amountContent);

				var depositDateContent = CreateLabeledContent(Locale_MilkBank_Shared.DepositDate_ShortLabel);
				Grid.SetRow(depositDateContent, 1);
				Grid.SetColumn(depositDateContent, 1);

				var depositDateLabel = CreateValueLabel();
				depositDateLabel.SetBinding(Label.TextProperty, new Binding("InventoryItemForDisplay.DepositedOn",
					converter: (IValueConverter)FindStaticResource("DateTimeToDateConverter")));
				depositDateContent.Children.Add(depositDateLabel);

				grid.Children.Add(depositDateContent);

				var expiresOnContent = CreateLabeledContent(Locale_MilkBank_Shared.ExpiresOn_ShortLabel);
				Grid.SetRow(expiresOnContent, 1);
				Grid.SetColumn(expiresOnContent, 2);

				var expiresOnLabel = CreateValueLabel();
				expiresOnLabel.SetBinding(Label.TextProperty, new Binding("InventoryItemForDisplay.ExpiresOn",
					converter: (IValueConverter)FindStaticResource("DateTimeToDateConverter")));
				expiresOnContent.Children.Add(expiresOnLabel);

				grid.Children.Add(expiresOnContent);

				// The item label cell spans the full third row. Its visibility comes from
				// converting the same Label value that it displays, so the header and the value
				// hide together.
				var itemLabelContent = CreateLabeledContent(Locale_MilkBank_Shared.ItemLabel_Label);
				Grid.SetRow(itemLabelContent, 2);
				Grid.SetColumnSpan(itemLabelContent, 3);
				itemLabelContent.SetBinding(VisualElement.IsVisibleProperty, new Binding("InventoryItemForDisplay.Label",
					converter: (IValueConverter)FindStaticResource("StringEmptyToBoolConverter")));

				var itemLabel = CreateValueLabel();
				itemLabel.SetBinding(Label.TextProperty, new Binding("InventoryItemForDisplay.Label"));
				itemLabelContent.Children.Add(itemLabel);

				grid.Children.Add(itemLabelContent);

				return grid;
			});
		}

		private LabeledContent CreateLabeledContent(string header)
		{
			var content = new LabeledContent();
			content.SetValue(LabeledContent.HeaderLabelProperty, header);
			// The resource is stored as OnPlatform<double>, and the cast to double takes the value
			// for the running platform.
			content.Spacing = (double)(OnPlatform<double>)FindStaticResource("ValueLabeledContentSpacing");
			content.Margin = new Thickness(0, 10, 0, 0);
			return content;
		}

		private cLabel CreateValueLabel()
		{
			var label = new cLabel();
			label.SetDynamicResource(Label.FontFamilyProperty, "FontFamilyValueRegular");
			// The font family follows a dynamic resource and can change at runtime, but the size
			// is fixed once here.
			label.FontSize = Constants.FontSize.Medium;
			return label;
		}

		/// <summary>
		/// Looks in the page's own resources first and then in the application's. Returns null when
		/// neither has the key.
		/// </summary>
		private object FindStaticResource(string key)
		{
			if (Resources != null && Resources.TryGetValue(key, out var value))
				return value;
			if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
				return value;
			return null;
		}
	}
}
