/*
 * Builds the cell used to show the sleeping summary on the glance panel, entirely in code. Two
 * overlapping panels switch on IsSleeping: one shows when the child woke up and how long they have
 * been awake, the other shows when sleep started and how long it has lasted. Below them, a totals
 * grid shows nap and overnight figures, and an optional awake-window grid follows. Everything is
 * wrapped in a GlanceItemView that uses a shared control template, and every binding path resolves
 * against the cell's BindingContext.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Syncfusion.XForms.Buttons;
using FenraVel.Common.Services;
using FenraVel.DataServiceClient;
using FenraVel.Resx.Main;
using FenraVel.Resx.Reporting;
using DalbeTro.Common.CustomControls;
using DalbeTro.Common.CustomControls.Base;
using DalbeTro.Pages.MainPage.Parts;
using DalbeTro.Common.Resources.Converters;
using DalbeTro.Common.Resources.Converters.Enums;
using DalbeTro.Pages.Base;
using DalbeTro.Common;

namespace DalbeTro.Pages.MainPage
{
    public partial class GlancePanel : Grid
    {

        /// <summary>
        /// Each call builds a new, independent view tree, so it can serve as a cell factory for a
        /// list that creates many cells.
        /// </summary>
        private ViewCell CreateSleepingGlanceItemCell()
        {
            // Looks in this panel's own Resources first and only then in the application's. The
            // application lookup uses the indexer, so a key found in neither place throws instead
            // of returning null.
            object FindResource(string key) =>
                Resources.TryGetValue(key, out var value) ? value : Application.Current.Resources[key];

            // Sets the Grid row and column before the label is added, so the position takes effect
            // in whichever grid later receives the label.
            FieldHeaderLabel Header(string styleId, string text, int row, int column)
            {
                var label = new FieldHeaderLabel { StyleId = styleId, Text = text };
                Grid.SetRow(label, row);
                Grid.SetColumn(label, column);
                return label;
            }

            // Binds the label's Text to the given binding. It then applies the shared
            // ValueLabelStyle, so every value cell looks the same.
            cLabel Value(string styleId, BindingBase binding, int row, int column)
            {
                var label = new cLabel { StyleId = styleId };
                Grid.SetRow(label, row);
                Grid.SetColumn(label, column);
                label.SetBinding(Label.TextProperty, binding);
                label.Style = (Style)FindResource("ValueLabelStyle");
                return label;
            }

            var lastOccurredPanel = new Grid
            {
                StyleId = "LastOccurredPanel",
                RowSpacing = 0,
                ColumnDefinitions = { new ColumnDefinition(), new ColumnDefinition() },
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto }
                }
            };
            // Through InverseBooleanConverter, this panel shows only while IsSleeping is false. It
            // is the counterpart of the sleeping panel below.
            lastOccurredPanel.SetBinding(VisualElement.IsVisibleProperty,
                new Binding("IsSleeping", converter: (IValueConverter)FindResource("InverseBooleanConverter")));
            lastOccurredPanel.Children.Add(Header("LastAwokeAtLabel", Locale_Glance.Sleeping_AwakeSince_Label, 0, 0));
            // DateTimeToTimeConverter renders the AwakeSince timestamp as a time of day. The
            // formatted durations in other cells are bound as ready-made strings.
            lastOccurredPanel.Children.Add(Value("LastAwokeAt",
                new Binding("AwakeSince", converter: (IValueConverter)FindResource("DateTimeToTimeConverter")), 1, 0));
            lastOccurredPanel.Children.Add(Header("AwakeSinceLabel", Locale_Glance.Sleeping_TimeAwake_Label, 0, 1));
            lastOccurredPanel.Children.Add(Value("AwakeSince", new Binding("TimeAwakeFormatted"), 1, 1));

            var sleepingNowPanel = new Grid
            {
                StyleId = "SleepingNowPanel",
                RowSpacing = 0,
                ColumnDefinitions = { new ColumnDefinition(), new ColumnDefinition() },
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto }
                }
            };
            // The panel binds IsSleeping directly. Neither this panel nor the last-occurred panel
            // sets a row, so both sit in row 0 of the details grid and visibility decides which
            // one is seen.
            sleepingNowPanel.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsSleeping"));
            sleepingNowPanel.Children.Add(Header("SleepingSinceLabel", Locale_Glance.Sleeping_SleepingSince_Label, 0, 0));
            sleepingNowPanel.Children.Add(Value("SleepingSince",
                new Binding("SleepingSince", converter: (IValueConverter)FindResource("DateTimeToTimeConverter")), 1, 0));
            sleepingNowPanel.Children.Add(Header("TimeSleepingLabel", Locale_Glance.Sleeping_TimeSleeping_Label, 0, 1));
            sleepingNowPanel.Children.Add(Value("TimeSleeping", new Binding("TimeSleepingFormatted"), 1, 1));

            var totalsPanel = new Grid
            {
                StyleId = "TotalsPanel",
                RowSpacing = 0,
                RowDefinitions =
                {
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
            // Row 1 of the details grid is its only star-sized row, so the totals take whatever
            // height the auto rows leave.
            Grid.SetRow(totalsPanel, 1);
            totalsPanel.Children.Add(Header("NapCountLabel", Locale_Glance.Sleeping_NapCount_Label, 0, 0));
            totalsPanel.Children.Add(Value("NapCount", new Binding("NapCount"), 1, 0));
            totalsPanel.Children.Add(Header("NapLengthLabel", Locale_Glance.Sleeping_NapTotal_Label, 0, 1));
            totalsPanel.Children.Add(Value("NapLength", new Binding("NapLengthFormatted"), 1, 1));
            var overnightAmountLabel = Header("OvernightAmountLabel", Locale_Glance.Sleeping_OvernightTotal_Label, 2, 0);
            // The 5-unit top margin separates the overnight and total pair (rows 2–3) from the nap
            // pair (rows 0–1), because the grid itself uses zero row spacing.
            overnightAmountLabel.Margin = new Thickness(0, 5, 0, 0);
            totalsPanel.Children.Add(overnightAmountLabel);
            totalsPanel.Children.Add(Value("OverNightAmount", new Binding("OvernightLengthFormatted"), 3, 0));
            var totalLengthLabel = Header("TotalLengthLabel", Locale_Glance.Sleeping_TotalLength_Label, 2, 1);
            totalLengthLabel.Margin = new Thickness(0, 5, 0, 0);
            totalsPanel.Children.Add(totalLengthLabel);
            totalsPanel.Children.Add(Value("TotalLength", new Binding("TotalLengthFormatted"), 3, 1));

            var awakePanel = new Grid
            {
                StyleId = "AwakePanel",
                RowSpacing = 0,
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
            // The awake-window averages appear only when the item's ShowAwakeWindowDetails is
            // true. When the panel is hidden, row 2 of the details grid collapses because it is
            // auto-sized.
            awakePanel.SetBinding(VisualElement.IsVisibleProperty, new Binding("ShowAwakeWindowDetails"));
            Grid.SetRow(awakePanel, 2);
            // These cells get a null StyleId, unlike the other labels, which all carry named ids.
            awakePanel.Children.Add(Header(null, Locale_Glance.Sleeping_AwakeAvg_Label, 0, 0));
            awakePanel.Children.Add(Value(null, new Binding("AwakeAvgLengthFormatted"), 1, 0));
            awakePanel.Children.Add(Header(null, Locale_Glance.Sleeping_AwakeTotal_Label, 0, 1));
            awakePanel.Children.Add(Value(null, new Binding("AwakeTotalLengthFormatted"), 1, 1));

            // The grid has three rows: an auto-sized header area shared by the two state panels,
            // star-sized totals, and the auto-sized awake panel.
            var detailsPanel = new Grid
            {
                StyleId = "DetailsPanel",
                RowSpacing = 5,
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Star },
                    new RowDefinition { Height = GridLength.Auto }
                }
            };
            detailsPanel.Children.Add(lastOccurredPanel);
            detailsPanel.Children.Add(sleepingNowPanel);
            detailsPanel.Children.Add(totalsPanel);
            detailsPanel.Children.Add(awakePanel);

            // The outer chrome comes from the GlanceItemTemplate control template. The icon is
            // produced by calling the image markup extension's ProvideValue directly, with no
            // service provider.
            var itemView = new GlanceItemView
            {
                ControlTemplate = (ControlTemplate)FindResource("GlanceItemTemplate"),
                BP_IconSource = (ImageSource)((IMarkupExtension)new ImageResourceExtension
                {
                    Source = GlobalConstants.IconPaths.DailyActivities.Sleeping
                }).ProvideValue(null)
            };
            // The "." path hands the whole bound item to the view, so the template can read its
            // common glance fields.
            itemView.SetBinding(GlanceItemView.BP_GlanceItemProperty, new Binding("."));
            // Turns off the template's default detail header, because the panels above supply
            // their own headers.
            itemView.SetValue(GlanceItemView.BP_DisplayDefaultDetailHeaderProperty, false);
            itemView.Content = detailsPanel;

            // The view is wrapped in a ViewCell so it can be returned as a cell, for example from
            // a list's item template.
            return new ViewCell { View = itemView };
        }
    }
}
