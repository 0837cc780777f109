/*
 * Builds, in code, the list row that shows one day of sleep data. A four-column grid holds the
 * date, a night-sleep block with duration, interruption count and interruption time, a one-unit
 * divider, and a nap block with count and time. Labels bind by path to the row's binding context.
 * Styles, converters and widths come from LookupResource, which checks this element's ancestors
 * before the application's resources.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using DalbeTro.Common.CustomControls.Base;
using DalbeTro.Common.Resources.Converters;

namespace DalbeTro.Pages.Reporting.ActivityDetailParts
{
	[XamlFilePath(@"Pages\Reporting\ActivityDetailParts\SleepingList.xaml")]
	public partial class SleepingList : Grid
	{
		private ViewCell CreateDayTemplate()
		{
			var day = new Grid
			{
				ColumnSpacing = 0d,
				Margin = new Thickness(16d, 0d, 16d, 0d)
			};
			// After the date column and the 1-unit divider, leftover width splits 4:2. With 301
			// units left, the divider takes 1, the night block gets 200 and the naps get 100.
			day.ColumnDefinitions.Add(new ColumnDefinition { Width = (GridLength)LookupResource("DateColumnWidth") });
			day.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(4, GridUnitType.Star) });
			day.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Absolute) });
			day.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) });

			// Elements without Grid.SetColumn stay in column 0, which holds the date here and the
			// first label in each inner grid.
			var date = new cLabel
			{
				StyleId = "Date",
				VerticalOptions = LayoutOptions.Center
			};
			// These bindings have no Source, so they resolve against the BindingContext that the
			// cell passes down to its view.
			date.SetBinding(Label.TextProperty, new Binding("Date"));
			day.Children.Add(date);

			var nightSleep = new Grid
			{
				RowSpacing = 0d,
				ColumnSpacing = 0d
			};
			Grid.SetColumn(nightSleep, 1);
			// Night block splits 5:4:5, so a 200-unit block gives about 71, 57 and 71.
			nightSleep.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(5, GridUnitType.Star) });
			nightSleep.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(4, GridUnitType.Star) });
			nightSleep.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(5, GridUnitType.Star) });

			var nightSleepDuration = new cLabel();
			nightSleepDuration.SetBinding(Label.TextProperty, new Binding("NightSleepSeconds", converter: (IValueConverter)LookupResource("SecondsToFormattedStringRoundedToMinuteConverter")));
			nightSleepDuration.Style = (Style)LookupResource("ValueLabelStyle");
			nightSleep.Children.Add(nightSleepDuration);

			var interruptionCount = new cLabel();
			Grid.SetColumn(interruptionCount, 1);
			interruptionCount.SetBinding(Label.TextProperty, new Binding("NightSleepInterruptionCount"));
			interruptionCount.Style = (Style)LookupResource("ValueLabelStyle");
			nightSleep.Children.Add(interruptionCount);

			var interruptionDuration = new cLabel();
			Grid.SetColumn(interruptionDuration, 2);
			interruptionDuration.SetBinding(Label.TextProperty, new Binding("NightSleepInterruptionSeconds", converter: (IValueConverter)LookupResource("SecondsToFormattedStringRoundedToMinuteConverter")));
			interruptionDuration.Style = (Style)LookupResource("ValueLabelStyle");
			nightSleep.Children.Add(interruptionDuration);

			day.Children.Add(nightSleep);

			var divider = new BoxView
			{
				WidthRequest = 1d,
				HorizontalOptions = LayoutOptions.Center
			};
			// Dynamic, so the divider recolors if ColorPrimary changes later; the LookupResource
			// values are read only once, when the template is built.
			divider.SetDynamicResource(BoxView.ColorProperty, "ColorPrimary");
			Grid.SetColumn(divider, 2);
			day.Children.Add(divider);

			var naps = new Grid
			{
				RowSpacing = 0d,
				ColumnSpacing = 0d,
				Padding = new Thickness(0d, 0d, -10d, 0d)
			};
			Grid.SetColumn(naps, 3);
			// Naps split 2:3, so a 100-unit block gives 40 for the count and 60 for the duration.
			naps.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) });
			naps.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(3, GridUnitType.Star) });

			var napCount = new cLabel();
			napCount.SetBinding(Label.TextProperty, new Binding("NapCount"));
			napCount.Style = (Style)LookupResource("ValueLabelStyle");
			naps.Children.Add(napCount);

			var napDuration = new cLabel();
			Grid.SetColumn(napDuration, 1);
			napDuration.SetBinding(Label.TextProperty, new Binding("NapSeconds", converter: (IValueConverter)LookupResource("SecondsToFormattedStringRoundedToMinuteConverter")));
			napDuration.Style = (Style)LookupResource("ValueLabelStyle");
			naps.Children.Add(napDuration);

			day.Children.Add(naps);

			return new ViewCell { View = day };
		}

		private object LookupResource(string key)
		{
			// The nearest ancestor that defines the key wins. The walk stops at the first element
			// with no parent, and then the application dictionary is used.
			for (Element element = this; element != null; element = element.Parent)
			{
				if (element is VisualElement visual && visual.Resources.TryGetValue(key, out var value))
					return value;
			}
			return Application.Current.Resources[key];
		}
	}
}
