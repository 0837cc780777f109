/*
 * Builds, in code, the item template GrowthPage uses to show one growth history entry, and finds
 * the value converters its bindings need. The template stacks four blocks inside a ViewCell: a
 * date and age grid, a weight, length and head circumference grid, a notes label and an activity
 * name. Binding paths are relative to the bound item, so that item must expose OccurredDate and
 * VitalStat. Converters are looked up by key through GetConverter each time a cell is created.
 */
using FenraVel.Resx.Reporting;
using FenraVel.Resx.Shared;
using DalbeTro.Common;
using DalbeTro.Common.CustomControls;
using DalbeTro.Common.CustomControls.Base;
using DalbeTro.Common.Resources.Converters;
using DalbeTro.Common.Resources.Converters.Enums;
using DalbeTro.Pages.Base;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DalbeTro.Pages.Reporting.Health
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GrowthPage : cTabbedPage
    {
        /// <summary>
        /// Resolves a converter by key, using the page's own resources first so that a page-level
        /// entry overrides an application-level one with the same key. If neither dictionary has
        /// the key, the application dictionary's indexer throws. If the entry is not an
        /// IValueConverter, the cast throws.
        /// </summary>
        private IValueConverter GetConverter(string key)
        {
            // Resources can be null when the page declares none, so it is checked before the
            // lookup.
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return (IValueConverter)value;
            return (IValueConverter)Application.Current.Resources[key];
        }

        private DataTemplate CreateHistoryItemTemplate()
        {
            // The factory runs once for each cell the list creates, so every item gets its own
            // views and bindings and does its converter lookups again.
            return new DataTemplate(() =>
            {
                // The same margin is applied to every caption label (time, age, weight, length and
                // head circumference) so that the captions line up.
                var labelPadding = DalbeTro.Common.Constants.HistoryLabelPadding;

                // Date and age
                var timeLabel = new SubtleLabel
                {
                    StyleId = "TimeLabel",
                    Text = Locale_Reporting_Shared.DateHeaderLabel,
                    Margin = labelPadding
                };

                // Caption labels get no Grid.SetRow call, so they sit in row 0. Each value label
                // is placed in row 1 directly beneath its caption.
                var time = new cLabel
                {
                    StyleId = "Time",
                    FontAttributes = FontAttributes.Bold
                };
                Grid.SetColumn(time, 0);
                Grid.SetRow(time, 1);
                // Time and age both bind OccurredDate. Only the converter differs: one shows the
                // date and the other the age.
                time.SetBinding(Label.TextProperty, new Binding("OccurredDate", converter: GetConverter("DateTimeToDateConverter")));

                var ageLabel = new SubtleLabel
                {
                    StyleId = "AgeLabel",
                    Text = Locale_Shared.Age_Label,
                    Margin = labelPadding
                };
                Grid.SetColumn(ageLabel, 1);

                var age = new cLabel
                {
                    StyleId = "Age",
                    FontAttributes = FontAttributes.Bold
                };
                Grid.SetColumn(age, 1);
                Grid.SetRow(age, 1);
                age.SetBinding(Label.TextProperty, new Binding("OccurredDate", converter: GetConverter("DateToAgeConverter")));

                // Two Star columns split the width evenly, with 14 units between them. Two Auto
                // rows fit a caption and its value.
                var timeAndAgePanels = new Grid
                {
                    StyleId = "TimeAndAgePanels",
                    RowSpacing = 0,
                    ColumnSpacing = 14,
                    RowDefinitions =
                    {
                        new RowDefinition { Height = GridLength.Auto },
                        new RowDefinition { Height = GridLength.Auto }
                    },
                    ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = GridLength.Star },
                        new ColumnDefinition { Width = GridLength.Star }
                    }
                };
                timeAndAgePanels.Children.Add(timeLabel);
                timeAndAgePanels.Children.Add(time);
                timeAndAgePanels.Children.Add(ageLabel);
                timeAndAgePanels.Children.Add(age);

                // Weight, length and head circumference
                var weightLabel = new SubtleLabel
                {
                    StyleId = "WeightLabel",
                    Text = Locale_Shared.Weight_Label,
                    Margin = labelPadding
                };

                // With no column set, weight goes to column 0 under its caption. It converts the
                // whole VitalStat, while length and head circumference bind formatted properties
                // of it directly.
                var weight = new cLabel { StyleId = "Weight" };
                Grid.SetRow(weight, 1);
                weight.SetBinding(Label.TextProperty, new Binding("VitalStat", converter: GetConverter("VitalStatToFormattedWeightConverter")));

                var lengthLabel = new SubtleLabel
                {
                    StyleId = "LengthLabel",
                    Text = Locale_Shared.Length_Label,
                    Margin = labelPadding
                };
                Grid.SetColumn(lengthLabel, 1);

                var length = new cLabel { StyleId = "Length" };
                Grid.SetColumn(length, 1);
                Grid.SetRow(length, 1);
                length.SetBinding(Label.TextProperty, new Binding("VitalStat.FormattedLength"));

                var headCircumferenceLabel = new SubtleLabel
                {
                    StyleId = "HeadCircumferenceLabel",
                    Text = Locale_Shared.HeadCircumference_Label,
                    Margin = labelPadding
                };

                var headCircumference = new cLabel { StyleId = "HeadCircumference" };
                headCircumference.SetBinding(Label.TextProperty, new Binding("VitalStat.FormattedHeadCircumference"));

                // The 10-unit top margin separates head circumference from the weight and length
                // row above it.
                var headCircumferencePanel = new StackLayout
                {
                    Margin = new Thickness(0, 10, 0, 0),
                    Spacing = 0
                };
                // Row 2 with a span of 2 lets head circumference use the full width below the
                // two-column weight and length rows.
                Grid.SetRow(headCircumferencePanel, 2);
                Grid.SetColumnSpan(headCircumferencePanel, 2);
                headCircumferencePanel.Children.Add(headCircumferenceLabel);
                headCircumferencePanel.Children.Add(headCircumference);

                var vitalStatsPanel = new Grid
                {
                    StyleId = "VitalStatsPanel",
                    RowSpacing = 0,
                    ColumnSpacing = 14,
                    Margin = new Thickness(0, 14, 0, 0),
                    RowDefinitions =
                    {
                        new RowDefinition { Height = GridLength.Auto },
                        new RowDefinition { Height = GridLength.Auto },
                        new RowDefinition { Height = GridLength.Auto },
                        new RowDefinition { Height = GridLength.Auto },
                        new RowDefinition { Height = GridLength.Auto },
                        new RowDefinition { Height = GridLength.Auto }
                    },
                    ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = GridLength.Star },
                        new ColumnDefinition { Width = GridLength.Star }
                    }
                };
                vitalStatsPanel.Children.Add(weightLabel);
                vitalStatsPanel.Children.Add(weight);
                vitalStatsPanel.Children.Add(lengthLabel);
                vitalStatsPanel.Children.Add(length);
                vitalStatsPanel.Children.Add(headCircumferencePanel);

                // Notes and activity name
                var notes = new NotesLabelForHistory
                {
                    Margin = new Thickness(0, 14, 0, 0)
                };

                var historyName = new cLabel
                {
                    Margin = new Thickness(0, 6, 0, 0),
                    HorizontalOptions = LayoutOptions.End
                };
                // The "." path binds the whole item, so the converter receives the entire entry
                // rather than a single property.
                historyName.SetBinding(Label.TextProperty, new Binding(".", converter: GetConverter("VitalStatActivityToHistoryNameConverter")));
                // SetDynamicResource keeps the text colour tied to the resource key, so the colour
                // updates if that resource is replaced at runtime.
                historyName.SetDynamicResource(Label.TextColorProperty, "ColorSecondaryStroke");

                // The order in which children are added fixes the vertical order: date and age,
                // vital stats, notes, then the name. A Spacing of 0 leaves the gaps to each
                // child's top margin.
                var itemRoot = new StackLayout
                {
                    StyleId = "ItemRoot",
                    Padding = new Thickness(17, 14, 16, 13),
                    Spacing = 0
                };
                itemRoot.Children.Add(timeAndAgePanels);
                itemRoot.Children.Add(vitalStatsPanel);
                itemRoot.Children.Add(notes);
                itemRoot.Children.Add(historyName);

                // Wrapping the layout in a ViewCell makes the template usable as a list cell.
                return new ViewCell { View = itemRoot };
            });
        }
    }
}
