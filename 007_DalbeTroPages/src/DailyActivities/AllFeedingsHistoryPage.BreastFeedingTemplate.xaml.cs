/*
 * Builds, in code, the list row for one breast-feeding history entry: a ViewCell whose grid shows
 * an icon, the start and end time, per-side and total session lengths, an interruption table and
 * notes. LoadBreastFeedingTemplate assembles the layout. It calls AddSessionLengths once for each
 * of two grids whose visibility depends on the interval count. AddSessionLengths uses
 * CreateBreastSideHeader and CreateSessionLengthLabel to place headers in row 0 and values in row
 * 1. Every converter and style is fetched by key through FindTemplateResource, so those keys must
 * exist in the page or application resources.
 */
using FenraVel.Common.Services;
using FenraVel.Resx;
using FenraVel.Resx.DailyActivity.BreastFeeding;
using DalbeTro.Common;
using DalbeTro.Common.CustomControls;
using DalbeTro.Common.CustomControls.Base;
using DalbeTro.Common.CustomControls.FontAwesome;
using DalbeTro.Pages.Base;
using Syncfusion.XForms.Border;
using System.Reactive.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Shapes;
using Xamarin.Forms.Xaml;

namespace DalbeTro.Pages.DailyActivities
{
    public partial class AllFeedingsHistoryPage : cBasePage
    {
        /// <summary>
        /// Each call creates a new ViewCell with its own controls, so rows never share elements.
        /// </summary>
        private object LoadBreastFeedingTemplate()
        {
            var theViewCell = new ViewCell();

            var grid = new Grid
            {
                Padding = new Thickness(5, 16, 17, 14),
                VerticalOptions = LayoutOptions.FillAndExpand,
                RowSpacing = 0,
                ColumnSpacing = 3,
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto }
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(3, GridUnitType.Star) }
                }
            };
            // Children that do not set their own context inherit the row item's Activity, so paths
            // such as Intervals.Count and LastUsedBreast resolve against Activity.
            grid.SetBinding(BindableObject.BindingContextProperty, "Activity");

            var icon = new cImage
            {
                Source = (ImageSource)((IMarkupExtension)new ImageResourceExtension { Source = GlobalConstants.IconPaths.DailyActivities.BreastFeeding }).ProvideValue(null),
                HeightRequest = 42,
                WidthRequest = 42,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                Aspect = Aspect.AspectFit
            };

            var iconBorder = new SfBorder
            {
                Margin = new Thickness(0, 4, 0, 6),
                BorderWidth = 0,
                BorderThickness = new Thickness(0),
                CornerRadius = new Thickness(40),
                WidthRequest = 66,
                HeightRequest = 66,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                Content = icon
            };
            // A dynamic resource, unlike a fixed colour, updates the circle if the
            // ColorPrimaryDark entry is replaced at run time.
            iconBorder.SetDynamicResource(SfBorder.BackgroundColorProperty, "ColorPrimaryDark");
            grid.Children.Add(iconBorder);

            var previousTimeSpan = new ActivityHistoryPreviousTimeSpanView
            {
                Margin = new Thickness(12, 12, 0, 0),
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            // Row 1 spanning both columns places this view under both the icon and the content
            // column.
            Grid.SetRow(previousTimeSpan, 1);
            Grid.SetColumnSpan(previousTimeSpan, 2);
            // Binding to the cell's BindingContext gives this view the whole row item instead of
            // the Activity it would inherit from the grid. The IsVisible binding below therefore
            // reads HasPreviousTimeSpan from the row item.
            previousTimeSpan.SetBinding(BindableObject.BindingContextProperty, new Binding("BindingContext", source: theViewCell));
            previousTimeSpan.SetBinding(VisualElement.IsVisibleProperty, "HasPreviousTimeSpan");
            grid.Children.Add(previousTimeSpan);

            var content = new StackLayout { Spacing = 0 };
            Grid.SetColumn(content, 1);

            var timeLabel = new cLabel();
            // The "." path hands the entire Activity to the converter, which builds the text from
            // more than one property.
            timeLabel.SetBinding(Label.TextProperty, new Binding(".", converter: (IValueConverter)FindTemplateResource("BreastFeedingToStartAndEndStringConverter")));
            timeLabel.Style = (Style)FindTemplateResource("TimeLabelStyle");
            content.Children.Add(timeLabel);

            var sessionGrid = new Grid
            {
                RowSpacing = 0,
                ColumnSpacing = 12,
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
                },
                HorizontalOptions = LayoutOptions.Fill
            };
            // This grid and intervalGrid bind IsVisible to the same count through the same
            // converter, one with the "Inverted" parameter and one without, so they are meant to
            // appear in turn.
            sessionGrid.SetBinding(VisualElement.IsVisibleProperty, new Binding("Intervals.Count", converter: (IValueConverter)FindTemplateResource("NumberZeroToBoolConverter"), converterParameter: "Inverted"));
            // The session headers and values are built afresh for each grid, because one control
            // cannot sit in two parents.
            AddSessionLengths(sessionGrid);
            content.Children.Add(sessionGrid);

            // Rows 0 and 1 hold the session lengths, as in sessionGrid. Row 2 holds the
            // interruption table.
            var intervalGrid = new Grid
            {
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Star }
                },
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto }
                },
                ColumnSpacing = 0,
                RowSpacing = 0
            };
            intervalGrid.SetBinding(VisualElement.IsVisibleProperty, new Binding("Intervals.Count", converter: (IValueConverter)FindTemplateResource("NumberZeroToBoolConverter")));
            AddSessionLengths(intervalGrid);

            var interruptions = new StackLayout
            {
                Spacing = 0,
                Margin = new Thickness(0, 14, 0, 0)
            };
            Grid.SetColumnSpan(interruptions, 3);
            Grid.SetRow(interruptions, 2);
            // The interruption block's visibility follows the number of summarised interruptions.
            interruptions.SetBinding(VisualElement.IsVisibleProperty, new Binding("PausedForInterruptionsSummaryForReporting.Count", converter: (IValueConverter)FindTemplateResource("NumberZeroToBoolConverter")));
            interruptions.VerticalOptions = LayoutOptions.Start;

            // The two fixed widths of 19 and 75 align the count label and the "paused for" label.
            // The three star columns share the remaining width, and the length label spans the
            // last two of them.
            var interruptionHeader = new Grid
            {
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(19) },
                    new ColumnDefinition { Width = new GridLength(75) },
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Star }
                },
                ColumnSpacing = 0
            };
            interruptionHeader.Children.Add(new SubtleLabel
            {
                Text = Locale_BreastFeeding.Interruption_CountLabel,
                Margin = Constants.HistoryLabelPadding
            });

            var pausedForLabel = new SubtleLabel
            {
                Text = Locale_BreastFeeding.Interval_PausedFor_Label,
                Margin = Constants.HistoryLabelPadding
            };
            Grid.SetColumn(pausedForLabel, 1);
            Grid.SetColumnSpan(pausedForLabel, 2);
            interruptionHeader.Children.Add(pausedForLabel);

            var intervalLengthLabel = new SubtleLabel
            {
                Text = Locale_BreastFeeding.Interval_Length_Label,
                Margin = Constants.HistoryLabelPadding,
                LineBreakMode = LineBreakMode.NoWrap,
                HorizontalTextAlignment = TextAlignment.Start
            };
            Grid.SetColumn(intervalLengthLabel, 3);
            Grid.SetColumnSpan(intervalLengthLabel, 2);
            interruptionHeader.Children.Add(intervalLengthLabel);
            interruptions.Children.Add(interruptionHeader);

            var interruptionList = new StackLayout();
            // BindableLayout fills this StackLayout with one child per summary item. The items are
            // not virtualised, which suits short lists.
            interruptionList.SetBinding(BindableLayout.ItemsSourceProperty, "PausedForInterruptionsSummaryForReporting");
            interruptionList.VerticalOptions = LayoutOptions.Start;
            interruptionList.Padding = new Thickness(0);
            // LoadInterruptionTemplate is given as a factory, so every item gets its own freshly
            // built row.
            BindableLayout.SetItemTemplate(interruptionList, new DataTemplate(LoadInterruptionTemplate));
            interruptions.Children.Add(interruptionList);

            intervalGrid.Children.Add(interruptions);
            content.Children.Add(intervalGrid);

            // The notes view takes no explicit binding, so it inherits the Activity context from
            // the grid.
            var notes = new NotesLabelForHistory
            {
                VerticalOptions = LayoutOptions.Start,
                Margin = new Thickness(0, 15, 0, 0)
            };
            content.Children.Add(notes);

            grid.Children.Add(content);
            theViewCell.View = grid;
            return theViewCell;
        }

        /// <summary>
        /// Adds the left, right and total headings in columns 0, 1 and 2 of row 0, the default row.
        /// It adds their formatted values under them in row 1. The target grid needs at least three
        /// columns and two rows.
        /// </summary>
        private void AddSessionLengths(Grid target)
        {
            target.Children.Add(CreateBreastSideHeader(Locale_BreastFeeding.LeftBreastAbbreviation, "Left"));
            target.Children.Add(CreateSessionLengthLabel("LeftBreastSessionLengthInSeconds", 0));

            var rightHeader = CreateBreastSideHeader(Locale_BreastFeeding.RightBreastAbbreviation, "Right");
            Grid.SetColumn(rightHeader, 1);
            target.Children.Add(rightHeader);
            target.Children.Add(CreateSessionLengthLabel("RightBreastSessionLengthInSeconds", 1));

            var totalLengthLabel = new SubtleLabel
            {
                Text = Locale_BreastFeeding.History_Total_Label,
                Margin = Constants.HistoryLabelPadding
            };
            Grid.SetColumn(totalLengthLabel, 2);
            target.Children.Add(totalLengthLabel);
            target.Children.Add(CreateSessionLengthLabel("TotalSessionLength", 2));
        }

        /// <summary>
        /// The lastUsedBreastValue is the value of LastUsedBreast that makes the filled circle
        /// appear next to this side's abbreviation.
        /// </summary>
        private Grid CreateBreastSideHeader(string abbreviation, string lastUsedBreastValue)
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
            // The abbreviation goes in the Auto column, so the icon in the Star column sits
            // directly after the text.
            header.Children.Add(new SubtleLabel { Text = abbreviation });

            var lastUsedIcon = new FontAwesomeIconLabel
            {
                Style = (Style)FindTemplateResource("LastBreastUsedCircleIconStyle"),
                FontAwesomeFontFamily = FontAwesomeFontFamilyEnum.Solid
            };
            lastUsedIcon.SetDynamicResource(Label.TextColorProperty, "ColorTertiaryLabel");
            Grid.SetColumn(lastUsedIcon, 1);
            // Hidden by default, so the circle shows only while the trigger's condition holds.
            // When LastUsedBreast changes to another value, the trigger reverts IsVisible to
            // false.
            lastUsedIcon.IsVisible = false;

            // The binding resolves against the header's inherited Activity. For example, with
            // LastUsedBreast "Left", only the header created with "Left" shows its icon.
            var lastUsedTrigger = new DataTrigger(typeof(FontAwesomeIconLabel))
            {
                Binding = new Binding("LastUsedBreast"),
                Value = lastUsedBreastValue
            };
            lastUsedTrigger.Setters.Add(new Setter { Property = VisualElement.IsVisibleProperty, Value = true });
            lastUsedIcon.Triggers.Add(lastUsedTrigger);

            header.Children.Add(lastUsedIcon);
            return header;
        }

        /// <summary>
        /// Each value label sits in row 1 under its heading in the given column. The text is the
        /// bound value passed through the seconds-to-short-string converter.
        /// </summary>
        private cLabel CreateSessionLengthLabel(string path, int column)
        {
            var label = new cLabel();
            label.SetBinding(Label.TextProperty, new Binding(path, converter: (IValueConverter)FindTemplateResource("SecondsToShortFormattedStringConverter")));
            Grid.SetRow(label, 1);
            Grid.SetColumn(label, column);
            return label;
        }

        /// <summary>
        /// The page's own Resources dictionary is tried first, so a page can override an
        /// application-wide entry with the same key. If neither dictionary has the key, the
        /// application indexer throws. A value of the wrong type makes the caller's cast fail.
        /// </summary>
        private object FindTemplateResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            return Application.Current.Resources[key];
        }
    }
}
