/*
 * Builds the list-item template for the breast-feeding summary card, as part of the partial
 * StatSummaryPanel grid. Each cell is a StatSummaryItemView whose binding context is the stat item
 * itself, with a fixed breast-feeding icon. Its content is a two-column grid: one column shows
 * sessions per day and the other minutes per session, each with a bound value, a localized header
 * and a bound chart.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.Xaml.Diagnostics;
using IServiceProvider = System.IServiceProvider;
using FenraVel.Common.Services;
using FenraVel.Resx.Main;
using DalbeTro.Common.CustomControls;
using DalbeTro.Common.CustomControls.Base;
using DalbeTro.Pages.MainPage.Parts.StatParts;

namespace DalbeTro.Pages.MainPage
{
    public partial class StatSummaryPanel : Grid
    {
        /// <summary>
        /// The factory lambda runs each time the template creates a cell, so every cell gets its
        /// own view tree and no controls are shared between items.
        /// </summary>
        private DataTemplate CreateBreastFeedingStatTemplate()
        {
            return new DataTemplate(() =>
            {
                var itemView = new StatSummaryItemView
                {
                    ControlTemplate = (ControlTemplate)FindStaticResource("StatItemTemplate")
                };
                // Path "." binds the whole item rather than one of its properties; the labels and
                // charts below then resolve SessionsPerDay, MinsPerSession, DailySessions and
                // MinsPerSessions against that same item.
                itemView.SetBinding(StatSummaryItemView.BP_StatItemProperty, ".");
                // The icon is resolved once per cell through the image resource extension, called
                // with a null service provider, and is not bound, so it is the same for every
                // item.
                itemView.BP_IconSource = (ImageSource)((IMarkupExtension)new ImageResourceExtension
                {
                    Source = GlobalConstants.IconPaths.DailyActivities.BreastFeeding
                }).ProvideValue(null);

                var statsGrid = new Grid
                {
                    RowSpacing = 0,
                    ColumnSpacing = 0
                };
                // Row 0 holds values, row 1 headers and row 2 charts at a fixed height of 75. The
                // two star columns split the width evenly, with daily sessions on the left and
                // minutes per session on the right.
                statsGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                statsGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                statsGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(75) });
                statsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                statsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

                // No row or column is set, so this label stays in the default cell, row 0 and
                // column 0.
                var sessionsPerDayValue = new cLabel();
                sessionsPerDayValue.SetBinding(Label.TextProperty, "SessionsPerDay");
                sessionsPerDayValue.Style = (Style)FindStaticResource("ValueLabelStyle");
                statsGrid.Children.Add(sessionsPerDayValue);

                var sessionsPerDayHeader = new FieldHeaderLabel();
                Grid.SetRow(sessionsPerDayHeader, 1);
                // Header text comes from the locale resources rather than a binding, so it does
                // not change with the item.
                sessionsPerDayHeader.Text = Locale_StatSummary.BreastFeeding_SessionsPerDay;
                sessionsPerDayHeader.Style = (Style)FindStaticResource("CardLabelStyle");
                statsGrid.Children.Add(sessionsPerDayHeader);

                var minsPerSessionValue = new cLabel();
                Grid.SetColumn(minsPerSessionValue, 1);
                minsPerSessionValue.SetBinding(Label.TextProperty, "MinsPerSession");
                minsPerSessionValue.Style = (Style)FindStaticResource("ValueLabelStyle");
                statsGrid.Children.Add(minsPerSessionValue);

                var minsPerSessionHeader = new FieldHeaderLabel();
                Grid.SetRow(minsPerSessionHeader, 1);
                Grid.SetColumn(minsPerSessionHeader, 1);
                minsPerSessionHeader.Text = Locale_StatSummary.BreastFeeding_MinsPerSession;
                minsPerSessionHeader.Style = (Style)FindStaticResource("CardLabelStyle");
                statsGrid.Children.Add(minsPerSessionHeader);

                var dailySessionsChart = new StatChartView();
                Grid.SetRow(dailySessionsChart, 2);
                // As a dynamic resource, the chart template follows later changes to
                // "StatChartTemplate", unlike the one-time style lookups above.
                dailySessionsChart.SetDynamicResource(TemplatedView.ControlTemplateProperty, "StatChartTemplate");
                dailySessionsChart.SetBinding(StatChartView.ItemSourceProperty, "DailySessions");
                statsGrid.Children.Add(dailySessionsChart);

                var minsPerSessionsChart = new StatChartView();
                Grid.SetRow(minsPerSessionsChart, 2);
                Grid.SetColumn(minsPerSessionsChart, 1);
                minsPerSessionsChart.SetDynamicResource(TemplatedView.ControlTemplateProperty, "StatChartTemplate");
                minsPerSessionsChart.SetBinding(StatChartView.ItemSourceProperty, "MinsPerSessions");
                statsGrid.Children.Add(minsPerSessionsChart);

                itemView.Content = statsGrid;
                // The item view is returned wrapped in a ViewCell, which is what the template
                // yields for each item.
                return new ViewCell { View = itemView };
            });
        }
    }
}
