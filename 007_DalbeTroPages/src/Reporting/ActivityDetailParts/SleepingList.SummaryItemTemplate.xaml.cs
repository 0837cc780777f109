/*
 * Builds, in code, the row cell for a sleep summary list: a ViewCell whose grid shows a date,
 * three night-sleep figures, a one-unit separator and two nap figures, each label bound to a
 * property of the row's binding context. Shared values such as the date column width, the label
 * style and the seconds converter come from FindResource, which searches parentValues in order,
 * then the application resources, and throws when a key is missing. LoadDataTemplate creates new
 * controls and a new name scope on every call.
 */
namespace DalbeTro.Pages.Reporting.ActivityDetailParts {
	using System.Collections.Generic;
	using Xamarin.Forms;
	using Xamarin.Forms.Internals;
	using DalbeTro.Common.CustomControls.Base;

	public partial class SleepingList : Grid {
		private sealed partial class SummaryItemTemplate {
			internal object LoadDataTemplate() {
				var cell = new ViewCell();
				// The name scope is attached to the cell, so the "Date" name registered below
				// lives in this row's scope.
				INameScope nameScope = new NameScope();
				NameScope.SetNameScope(cell, nameScope);

				var rowGrid = new Grid();
				rowGrid.ColumnSpacing = 0d;
				rowGrid.Margin = new Thickness(16d, 0d, 16d, 0d);
				// The date column takes its width from a resource, and the 4 and 2 star columns
				// share the rest around a fixed 1-unit separator column; with 301 units left after
				// the date column, night sleep gets 200 and naps 100.
				rowGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = (GridLength)FindResource("DateColumnWidth") });
				rowGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(4d, GridUnitType.Star) });
				rowGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1d) });
				rowGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2d, GridUnitType.Star) });

				var dateLabel = new cLabel();
				nameScope.RegisterName("Date", dateLabel);
				// StyleId takes the registered name only if nothing has set it yet.
				if (dateLabel.StyleId == null) dateLabel.StyleId = "Date";
				dateLabel.SetBinding(Label.TextProperty, new Binding("Date"));
				dateLabel.VerticalOptions = LayoutOptions.Center;
				rowGrid.Children.Add(dateLabel);

				var nightSleepGrid = new Grid();
				Grid.SetColumn(nightSleepGrid, 1);
				nightSleepGrid.RowSpacing = 0d;
				nightSleepGrid.ColumnSpacing = 0d;
				// Night sleep splits 5:4:5 into total time, interruption count and interruption
				// time, in columns 0, 1 and 2.
				nightSleepGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(5d, GridUnitType.Star) });
				nightSleepGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(4d, GridUnitType.Star) });
				nightSleepGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(5d, GridUnitType.Star) });

				var nightSleepSummaryLabel = new cLabel();
				// The seconds value is turned into text by the converter resource; a missing
				// resource makes FindResource throw while the cell is built.
				nightSleepSummaryLabel.SetBinding(Label.TextProperty, new Binding("NightSleepSeconds", converter: (IValueConverter)FindResource("SecondsToFormattedStringRoundedToMinuteConverter")));
				nightSleepSummaryLabel.Style = (Style)FindResource("SummaryLabelStyle");
				nightSleepGrid.Children.Add(nightSleepSummaryLabel);

				var interruptionCountLabel = new cLabel();
				Grid.SetColumn(interruptionCountLabel, 1);
				interruptionCountLabel.SetBinding(Label.TextProperty, new Binding("NightSleepInterruptionCount"));
				interruptionCountLabel.Style = (Style)FindResource("SummaryLabelStyle");
				nightSleepGrid.Children.Add(interruptionCountLabel);

				var interruptionSecondsLabel = new cLabel();
				Grid.SetColumn(interruptionSecondsLabel, 2);
				interruptionSecondsLabel.SetBinding(Label.TextProperty, new Binding("NightSleepInterruptionSeconds", converter: (IValueConverter)FindResource("SecondsToFormattedStringRoundedToMinuteConverter")));
				interruptionSecondsLabel.Style = (Style)FindResource("SummaryLabelStyle");
				nightSleepGrid.Children.Add(interruptionSecondsLabel);

				rowGrid.Children.Add(nightSleepGrid);

				var separator = new BoxView();
				// Unlike the FindResource lookups, which read a value once, a dynamic resource
				// updates the color if "ColorPrimary" is replaced later.
				separator.SetDynamicResource(BoxView.ColorProperty, "ColorPrimary");
				Grid.SetColumn(separator, 2);
				separator.WidthRequest = 1d;
				separator.HorizontalOptions = LayoutOptions.Center;
				rowGrid.Children.Add(separator);

				var napGrid = new Grid();
				Grid.SetColumn(napGrid, 3);
				napGrid.RowSpacing = 0d;
				napGrid.ColumnSpacing = 0d;
				// The negative right padding lets nap content reach 10 units past the column's
				// right edge.
				napGrid.Padding = new Thickness(0d, 0d, -10d, 0d);
				napGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2d, GridUnitType.Star) });
				napGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(3d, GridUnitType.Star) });

				var napCountLabel = new cLabel();
				napCountLabel.SetBinding(Label.TextProperty, new Binding("NapCount"));
				napCountLabel.Style = (Style)FindResource("SummaryLabelStyle");
				napGrid.Children.Add(napCountLabel);

				var napSecondsLabel = new cLabel();
				Grid.SetColumn(napSecondsLabel, 1);
				napSecondsLabel.SetBinding(Label.TextProperty, new Binding("NapSeconds", converter: (IValueConverter)FindResource("SecondsToFormattedStringRoundedToMinuteConverter")));
				napSecondsLabel.Style = (Style)FindResource("SummaryLabelStyle");
				napGrid.Children.Add(napSecondsLabel);

				rowGrid.Children.Add(napGrid);

				cell.View = rowGrid;
				return cell;
			}

			/// <summary>
			/// Returns the first match: for each parent, its element resources are checked before a
			/// dictionary, parents go in parentValues order, and application resources come last.
			/// </summary>
			private object FindResource(string key) {
				foreach (var parent in parentValues) {
					if (parent is VisualElement element && element.Resources.TryGetValue(key, out var elementValue))
						return elementValue;
					if (parent is ResourceDictionary dictionary && dictionary.TryGetValue(key, out var dictionaryValue))
						return dictionaryValue;
				}
				if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out var applicationValue))
					return applicationValue;
				throw new KeyNotFoundException("StaticResource not found for key " + key);
			}
		}
	}
}
