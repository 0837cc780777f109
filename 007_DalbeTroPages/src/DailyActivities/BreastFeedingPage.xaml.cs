/*
 * Builds, in code, the history list row for breast-feeding activities on an activity maintenance
 * page. The constructor hands the base page a DataTemplate whose factory creates a fresh cell per
 * row, and the cell's outer grid binds to the item's Activity, so nested bindings read from it. A
 * row shows the start time and the gap since the previous feed, then either one session's left,
 * right and total lengths or, when intervals exist, the end time, lengths and an interruption
 * summary, followed by notes. Converters and styles are found by key, first in the page's
 * resources and then in the application's.
 */
using FenraVel.Resx.DailyActivity.BreastFeeding;
using DalbeTro.Common;
using DalbeTro.Common.CustomControls;
using DalbeTro.Common.CustomControls.Base;
using DalbeTro.Common.CustomControls.FontAwesome;
using DalbeTro.Pages.Base;
using Xamarin.Forms;

namespace DalbeTro.Pages.DailyActivities
{
	[Xamarin.Forms.Xaml.XamlCompilation(Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
	public partial class BreastFeedingPage : ActivityMaintenancePage
	{
		public BreastFeedingPage()
		{
			// Loads the XAML, including any page-level Resources that GetStaticResource searches
			// before falling back to the application dictionary.
			InitializeComponent();

			// The history row is built in code; both it and InputPanelType must be set before
			// PostInit.
			HistoryItemTemplate = new DataTemplate(CreateHistoryViewCell);

			PostInit();
		}

		/// <summary>
		/// Called by the DataTemplate once for each cell it creates, so no controls are shared
		/// between rows.
		/// </summary>
		private ViewCell CreateHistoryViewCell()
		{
			var theViewCell = new ViewCell();

			var grid = new Grid
			{
				Padding = new Thickness(16, 14, 12, 14),
				VerticalOptions = LayoutOptions.FillAndExpand,
				RowSpacing = 0,
				ColumnSpacing = 4,
				RowDefinitions =
				{
					new RowDefinition { Height = GridLength.Auto },
					new RowDefinition { Height = GridLength.Auto },
					new RowDefinition { Height = GridLength.Auto }
				},
				ColumnDefinitions =
				{
					new ColumnDefinition { Width = GridLength.Star },
					new ColumnDefinition { Width = new GridLength(3, GridUnitType.Star) }
				}
			};
			// Every child inherits this context, so paths such as OccurredDate, Intervals.Count
			// and LastUsedBreast are read from the item's Activity rather than from the item
			// itself.
			grid.SetBinding(BindableObject.BindingContextProperty, "Activity");

			// Start time and time since the previous feed
			var startStack = new StackLayout { Spacing = 0 };
			// Spanning four rows keeps the start column beside the notes, which sit in row 3.
			Grid.SetRowSpan(startStack, 4);

			var timeLabel = new SubtleLabel
			{
				Text = Locale_BreastFeeding.History_StartTime_Label,
				Margin = Constants.HistoryLabelPadding
			};
			startStack.Children.Add(timeLabel);

			var time = new cLabel { FontAttributes = FontAttributes.Bold };
			time.SetBinding(Label.TextProperty, new Binding("OccurredDate", converter: GetConverter("DateTimeToTimeConverter")));
			startStack.Children.Add(time);

			var previousTimeSpan = new ActivityHistoryPreviousTimeSpanView { VerticalOptions = LayoutOptions.CenterAndExpand };
			// Rebinding to the cell's own context takes this view out of the Activity context, so
			// it and the HasPreviousTimeSpan path below are resolved against the list item.
			previousTimeSpan.SetBinding(BindableObject.BindingContextProperty, new Binding("BindingContext", source: theViewCell));
			previousTimeSpan.SetBinding(VisualElement.IsVisibleProperty, "HasPreviousTimeSpan");
			startStack.Children.Add(previousTimeSpan);

			grid.Children.Add(startStack);

			// Single session without intervals
			var sessionGrid = new Grid
			{
				RowSpacing = 0,
				ColumnSpacing = 12,
				HorizontalOptions = LayoutOptions.Fill,
				ColumnDefinitions =
				{
					new ColumnDefinition { Width = GridLength.Star },
					new ColumnDefinition { Width = GridLength.Star },
					new ColumnDefinition { Width = GridLength.Star }
				},
				RowDefinitions =
				{
					new RowDefinition { Height = GridLength.Auto },
					new RowDefinition { Height = GridLength.Auto }
				}
			};
			Grid.SetColumn(sessionGrid, 1);
			// Paired with the interval grid below, which binds the same count through the same
			// converter without the Inverted parameter.
			sessionGrid.SetBinding(VisualElement.IsVisibleProperty, new Binding("Intervals.Count", converter: GetConverter("NumberZeroToBoolConverter"), converterParameter: "Inverted"));

			// Headers carry no row and so stay in row 0, while CreateSessionLengthLabel puts each
			// length in row 1; the shared column index pairs them: left 0, right 1, total 2.
			sessionGrid.Children.Add(CreateBreastHeader(Locale_BreastFeeding.LeftBreastAbbreviation, "Left", 0));
			sessionGrid.Children.Add(CreateSessionLengthLabel("LeftBreastSessionLengthInSeconds", 0));
			sessionGrid.Children.Add(CreateBreastHeader(Locale_BreastFeeding.RightBreastAbbreviation, "Right", 1));
			sessionGrid.Children.Add(CreateSessionLengthLabel("RightBreastSessionLengthInSeconds", 1));

			var totalLengthLabel = new SubtleLabel
			{
				Text = Locale_BreastFeeding.History_Total_Label,
				Margin = Constants.HistoryLabelPadding
			};
			Grid.SetColumn(totalLengthLabel, 2);
			sessionGrid.Children.Add(totalLengthLabel);
			sessionGrid.Children.Add(CreateSessionLengthLabel("TotalSessionLength", 2));

			grid.Children.Add(sessionGrid);

			// Session split into intervals
			var intervalGrid = new Grid
			{
				ColumnSpacing = 0,
				RowSpacing = 0,
				ColumnDefinitions =
				{
					new ColumnDefinition { Width = new GridLength(19) },
					new ColumnDefinition { Width = new GridLength(75) },
					new ColumnDefinition { Width = GridLength.Star },
					new ColumnDefinition { Width = GridLength.Star },
					new ColumnDefinition { Width = GridLength.Star }
				},
				RowDefinitions =
				{
					new RowDefinition { Height = GridLength.Auto },
					new RowDefinition { Height = GridLength.Auto },
					new RowDefinition { Height = GridLength.Auto }
				}
			};
			// The fixed 19 and 75 widths are repeated in the interruptions header and in every
			// summary row so that all three grids line up column for column.
			Grid.SetColumn(intervalGrid, 1);
			intervalGrid.SetBinding(VisualElement.IsVisibleProperty, new Binding("Intervals.Count", converter: GetConverter("NumberZeroToBoolConverter")));

			var endedAtLabelInterval = new SubtleLabel
			{
				Text = Locale_BreastFeeding.History_EndTime_Label,
				Margin = Constants.HistoryLabelPadding
			};
			// The end time takes the two fixed columns, so the breast and total columns start at
			// index 2.
			Grid.SetColumnSpan(endedAtLabelInterval, 2);
			intervalGrid.Children.Add(endedAtLabelInterval);

			var endedAtInterval = new cLabel { FontAttributes = FontAttributes.Bold };
			endedAtInterval.SetBinding(Label.TextProperty, new Binding("EndedAt", converter: GetConverter("DateTimeToTimeConverter")));
			Grid.SetRow(endedAtInterval, 1);
			Grid.SetColumnSpan(endedAtInterval, 2);
			intervalGrid.Children.Add(endedAtInterval);

			// Same helpers as the single-session grid, shifted to columns 2, 3 and 4.
			intervalGrid.Children.Add(CreateBreastHeader(Locale_BreastFeeding.LeftBreastAbbreviation, "Left", 2));
			intervalGrid.Children.Add(CreateSessionLengthLabel("LeftBreastSessionLengthInSeconds", 2));
			intervalGrid.Children.Add(CreateBreastHeader(Locale_BreastFeeding.RightBreastAbbreviation, "Right", 3));
			intervalGrid.Children.Add(CreateSessionLengthLabel("RightBreastSessionLengthInSeconds", 3));

			var totalLengthLabelInterval = new SubtleLabel
			{
				Text = Locale_BreastFeeding.History_Total_Label,
				Margin = Constants.HistoryLabelPadding
			};
			Grid.SetColumn(totalLengthLabelInterval, 4);
			intervalGrid.Children.Add(totalLengthLabelInterval);
			intervalGrid.Children.Add(CreateSessionLengthLabel("TotalSessionLength", 4));

			// Interruptions summary
			var interruptionsStack = new StackLayout
			{
				Spacing = 0,
				Margin = new Thickness(0, 14, 0, 0),
				VerticalOptions = LayoutOptions.Start
			};
			// Spans all five columns in row 2, beneath the lengths; its header is a nested grid
			// with the same widths instead of cells of this grid.
			Grid.SetColumnSpan(interruptionsStack, 5);
			Grid.SetRow(interruptionsStack, 2);
			// Hidden through the zero-count converter when the Activity has no interruption
			// summaries.
			interruptionsStack.SetBinding(VisualElement.IsVisibleProperty, new Binding("PausedForInterruptionsSummaryForReporting.Count", converter: GetConverter("NumberZeroToBoolConverter")));

			var interruptionsHeader = new Grid
			{
				ColumnSpacing = 0,
				ColumnDefinitions =
				{
					new ColumnDefinition { Width = new GridLength(19) },
					new ColumnDefinition { Width = new GridLength(75) },
					new ColumnDefinition { Width = GridLength.Star },
					new ColumnDefinition { Width = GridLength.Star },
					new ColumnDefinition { Width = GridLength.Star }
				}
			};

			var countLabel = new SubtleLabel
			{
				Text = Locale_BreastFeeding.Interruption_CountLabel,
				Margin = Constants.HistoryLabelPadding
			};
			interruptionsHeader.Children.Add(countLabel);

			var pausedForLabel = new SubtleLabel
			{
				Text = Locale_BreastFeeding.Interval_PausedFor_Label,
				Margin = Constants.HistoryLabelPadding
			};
			Grid.SetColumn(pausedForLabel, 1);
			Grid.SetColumnSpan(pausedForLabel, 2);
			interruptionsHeader.Children.Add(pausedForLabel);

			var intervalLengthLabel = new SubtleLabel
			{
				Text = Locale_BreastFeeding.Interval_Length_Label,
				Margin = Constants.HistoryLabelPadding,
				LineBreakMode = LineBreakMode.NoWrap,
				HorizontalTextAlignment = TextAlignment.Start
			};
			Grid.SetColumn(intervalLengthLabel, 3);
			Grid.SetColumnSpan(intervalLengthLabel, 2);
			interruptionsHeader.Children.Add(intervalLengthLabel);

			interruptionsStack.Children.Add(interruptionsHeader);

			var interruptionsList = new StackLayout
			{
				VerticalOptions = LayoutOptions.Start,
				Padding = new Thickness(0)
			};
			// BindableLayout adds one child per summary; the template factory uses the instance
			// overload, which looks the converter up again for every item.
			interruptionsList.SetBinding(BindableLayout.ItemsSourceProperty, "PausedForInterruptionsSummaryForReporting");
			BindableLayout.SetItemTemplate(interruptionsList, new DataTemplate(CreateInterruptionSummaryItemView));
			interruptionsStack.Children.Add(interruptionsList);

			intervalGrid.Children.Add(interruptionsStack);

			grid.Children.Add(intervalGrid);

			var notes = new NotesLabelForHistory
			{
				VerticalOptions = LayoutOptions.Start,
				Margin = new Thickness(0, 15, 0, 0)
			};
			// Row 3, column 1 puts the notes under whichever session grid is visible, leaving the
			// start column to the left.
			Grid.SetRow(notes, 3);
			Grid.SetColumn(notes, 1);
			grid.Children.Add(notes);

			theViewCell.View = grid;
			return theViewCell;
		}

		/// <summary>
		/// The static overload cannot reach this page's resources, so this one resolves the
		/// converter by key and passes it in.
		/// </summary>
		private View CreateInterruptionSummaryItemView() => CreateInterruptionSummaryItemView(GetConverter("TimeSpanToShortFormattedStringConverter"));

		/// <summary>
		/// One row of the interruptions summary (a BreastFeedingPauseSummary): the count, the
		/// reason and the total paused length, in the columns of the summary header above it.
		/// The all-feedings history shows its breast-feeding interruptions with it too.
		/// </summary>
		internal static View CreateInterruptionSummaryItemView(IValueConverter timeSpanToShortFormattedStringConverter)
		{
			// Count goes in column 0, the reason across columns 1–2 and the length across 3–4,
			// matching the interruptions header labels.
			var row = new Grid
			{
				ColumnSpacing = 0,
				RowSpacing = 0,
				ColumnDefinitions =
				{
					new ColumnDefinition { Width = new GridLength(19) },
					new ColumnDefinition { Width = new GridLength(75) },
					new ColumnDefinition { Width = GridLength.Star },
					new ColumnDefinition { Width = GridLength.Star },
					new ColumnDefinition { Width = GridLength.Star }
				}
			};

			var count = new cLabel();
			count.SetBinding(Label.TextProperty, "Count");
			row.Children.Add(count);

			var reason = new cLabel();
			reason.SetBinding(Label.TextProperty, "Reason");
			Grid.SetColumn(reason, 1);
			Grid.SetColumnSpan(reason, 2);
			row.Children.Add(reason);

			var length = new cLabel();
			length.SetBinding(Label.TextProperty, new Binding("TotalLength", converter: timeSpanToShortFormattedStringConverter));
			Grid.SetColumn(length, 3);
			Grid.SetColumnSpan(length, 2);
			row.Children.Add(length);

			return row;
		}

		/// <summary>
		/// Builds a header with the abbreviation and an icon that shows only when the Activity's
		/// LastUsedBreast matches the breast argument; the grid's column index places it over its
		/// length label.
		/// </summary>
		private Grid CreateBreastHeader(string abbreviation, string breast, int column)
		{
			var header = new Grid
			{
				Margin = Constants.HistoryLabelPadding,
				ColumnSpacing = 3,
				ColumnDefinitions =
				{
					new ColumnDefinition { Width = GridLength.Auto },
					new ColumnDefinition { Width = GridLength.Star }
				}
			};
			Grid.SetColumn(header, column);

			header.Children.Add(new SubtleLabel { Text = abbreviation });

			// Starts hidden; the data trigger below is the only thing that makes it visible.
			var lastUsedIcon = new FontAwesomeIconLabel
			{
				Style = (Style)GetStaticResource("LastBreastUsedCircleIconStyle"),
				FontAwesomeFontFamily = FontAwesomeFontFamilyEnum.Solid,
				IsVisible = false
			};
			// A dynamic resource, unlike the style lookup, keeps following later changes to that
			// resource.
			lastUsedIcon.SetDynamicResource(Label.TextColorProperty, "ColorTertiaryLabel");
			Grid.SetColumn(lastUsedIcon, 1);

			// For the "Left" header the setter applies while the bound LastUsedBreast matches
			// "Left"; when it stops matching, the trigger restores IsVisible to false.
			var lastUsedTrigger = new DataTrigger(typeof(FontAwesomeIconLabel))
			{
				Binding = new Binding("LastUsedBreast"),
				Value = breast
			};
			lastUsedTrigger.Setters.Add(new Setter { Property = VisualElement.IsVisibleProperty, Value = true });
			lastUsedIcon.Triggers.Add(lastUsedTrigger);

			header.Children.Add(lastUsedIcon);
			return header;
		}

		/// <summary>
		/// Always row 1, under a header in row 0; for example ("TotalSessionLength", 2) puts the
		/// total below the Total label in column 2.
		/// </summary>
		private cLabel CreateSessionLengthLabel(string path, int column)
		{
			var label = new cLabel();
			label.SetBinding(Label.TextProperty, new Binding(path, converter: GetConverter("SecondsToShortFormattedStringConverter")));
			Grid.SetRow(label, 1);
			Grid.SetColumn(label, column);
			return label;
		}

		/// <summary>
		/// A resource that is found but is not an IValueConverter throws InvalidCastException here.
		/// </summary>
		private IValueConverter GetConverter(string key)
		{
			return (IValueConverter)GetStaticResource(key);
		}

		private object GetStaticResource(string key)
		{
			// Page resources win over application resources with the same key; Resources is
			// checked for null before it is searched.
			if (Resources != null && Resources.TryGetValue(key, out var value))
			{
				return value;
			}

			// The ResourceDictionary indexer throws KeyNotFoundException when the key is missing
			// here as well.
			return Application.Current.Resources[key];
		}
	}
}
