/*
 * Builds, in code, the view for one inventory entry of the panel: a two-column grid showing the
 * balance, deposit date, an optional item label and the expiry date, then a thin separator line.
 * Every shown value comes from bindings on the view's BindingContext (Balance, IsMetric,
 * DepositedOn, Label, ExpiresOn), so the view holds no item data itself. Converters, spacing and
 * fonts are looked up by key through FindResource, which checks the panel's own resources before
 * the application's.
 */
using FenraVel.Resx.MilkBank;
using DalbeTro.Common;
using DalbeTro.Common.CustomControls;
using DalbeTro.Common.CustomControls.Base;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DalbeTro.Pages.MilkBank.Parts
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class SelectInventoryForTransferOrWithdrawalPanel : ContentView
	{
		#region Methods

		private View CreateInventoryItemView()
		{
			var grid = new Grid
			{
				ColumnSpacing = 0,
				Margin = new Thickness(0, 0, 0, 4)
			};
			// Three auto-height rows: row 0 holds amount and deposit date, row 1 holds item label
			// and expiry date, and row 2 holds the separator.
			grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
			grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
			grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
			// Star widths 3 and 1 give the first column three quarters of the width and the second
			// column one quarter.
			grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(3, GridUnitType.Star) });
			grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

			// Amount
			var amountContent = new LabeledContent
			{
				Spacing = (double)(OnPlatform<double>)FindResource("ValueLabeledContentSpacing"),
				Margin = new Thickness(0, 0, 0, 5)
			};
			amountContent.SetValue(LabeledContent.HeaderLabelProperty, Locale_MilkBank_Shared.Amount_Label);

			var metricAmountLabel = new cLabel();
			// Both amount labels bind the same Balance and differ only in the converter parameter.
			// The label shown when IsMetric is true gets TrueValue, and the other label, shown
			// through the inverse converter, gets FalseValue, so only one of them is visible at a
			// time.
			metricAmountLabel.SetBinding(Label.TextProperty, new Binding("Balance",
				converter: (IValueConverter)FindResource("LiquidAmountToFormattedStringConverter"),
				converterParameter: Constants.TrueValue));
			metricAmountLabel.SetDynamicResource(Label.FontFamilyProperty, "FontFamilyValueRegular");
			metricAmountLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsMetric"));
			amountContent.Children.Add(metricAmountLabel);

			var imperialAmountLabel = new cLabel();
			imperialAmountLabel.SetBinding(Label.TextProperty, new Binding("Balance",
				converter: (IValueConverter)FindResource("LiquidAmountToFormattedStringConverter"),
				converterParameter: Constants.FalseValue));
			imperialAmountLabel.SetDynamicResource(Label.FontFamilyProperty, "FontFamilyValueRegular");
			imperialAmountLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsMetric",
				converter: (IValueConverter)FindResource("InverseBooleanConverter")));
			amountContent.Children.Add(imperialAmountLabel);

			// No row or column is set, so the amount block takes the grid defaults, row 0 and
			// column 0.
			grid.Children.Add(amountContent);

			// Deposit date
			var depositDateContent = new LabeledContent();
			depositDateContent.SetValue(LabeledContent.HeaderLabelProperty, Locale_MilkBank_Shared.DepositDate_ShortLabel);
			// The resource is stored as OnPlatform<double>, and the explicit cast to double yields
			// the value for the running platform.
			depositDateContent.Spacing = (double)(OnPlatform<double>)FindResource("ValueLabeledContentSpacing");
			depositDateContent.Margin = new Thickness(0, 0, 0, 5);
			Grid.SetColumn(depositDateContent, 1);

			var depositDateLabel = new cLabel();
			depositDateLabel.SetBinding(Label.TextProperty, new Binding("DepositedOn",
				converter: (IValueConverter)FindResource("DateTimeToDateConverter")));
			depositDateLabel.SetDynamicResource(Label.FontFamilyProperty, "FontFamilyValueRegular");
			depositDateContent.Children.Add(depositDateLabel);

			grid.Children.Add(depositDateContent);

			// Item label
			var itemLabelContent = new LabeledContent();
			Grid.SetRow(itemLabelContent, 1);
			itemLabelContent.Spacing = (double)(OnPlatform<double>)FindResource("ValueLabeledContentSpacing");
			itemLabelContent.SetValue(LabeledContent.HeaderLabelProperty, Locale_MilkBank_Shared.ItemLabel_Label);
			// The whole block, header included, is shown or hidden by applying
			// StringEmptyToBoolConverter to Label.
			itemLabelContent.SetBinding(VisualElement.IsVisibleProperty, new Binding("Label",
				converter: (IValueConverter)FindResource("StringEmptyToBoolConverter")));

			var itemLabel = new cLabel();
			itemLabel.SetBinding(Label.TextProperty, new Binding("Label"));
			itemLabel.SetDynamicResource(Label.FontFamilyProperty, "FontFamilyValueRegular");
			itemLabelContent.Children.Add(itemLabel);

			grid.Children.Add(itemLabelContent);

			// Expiry date
			var expiresOnContent = new LabeledContent();
			Grid.SetRow(expiresOnContent, 1);
			Grid.SetColumn(expiresOnContent, 1);
			expiresOnContent.Spacing = (double)(OnPlatform<double>)FindResource("ValueLabeledContentSpacing");
			expiresOnContent.SetValue(LabeledContent.HeaderLabelProperty, Locale_MilkBank_Shared.ExpiresOn_ShortLabel);

			var expiresOnLabel = new cLabel();
			expiresOnLabel.SetBinding(Label.TextProperty, new Binding("ExpiresOn",
				converter: (IValueConverter)FindResource("DateTimeToDateConverter")));
			expiresOnLabel.SetDynamicResource(Label.FontFamilyProperty, "FontFamilyValueRegular");
			expiresOnContent.Children.Add(expiresOnLabel);

			grid.Children.Add(expiresOnContent);

			// Separator
			var separator = new BoxView();
			separator.SetDynamicResource(BoxView.ColorProperty, "ColorSecondaryUnselected");
			// The separator spans both columns below the two value rows and is one unit high.
			Grid.SetRow(separator, 2);
			Grid.SetColumnSpan(separator, 2);
			separator.HeightRequest = 1;
			separator.Margin = new Thickness(0, 4, 1, 0);
			grid.Children.Add(separator);

			return grid;
		}

		private object FindResource(string key)
		{
			// The panel's own dictionary is checked first, so a key defined there overrides the
			// application resource.
			if (Resources != null && Resources.TryGetValue(key, out var value))
				return value;

			// The ResourceDictionary indexer throws if the key is also missing here, and callers
			// cast the result directly, so each key must exist with the expected type.
			return Application.Current.Resources[key];
		}

		#endregion

	}
}
