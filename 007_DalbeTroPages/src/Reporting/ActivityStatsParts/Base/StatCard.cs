/*
 * A card that stacks a header label over a content host and can open a chart full screen when
 * tapped. The layout is built once in the constructor, and the two bindable properties only swap
 * the header text and the hosted view through their change callbacks. The tap does nothing unless
 * BP_IsZoomEnabled is true and ViewToDisplayOnZoom is set.
 */
using System;
using DalbeTro.Common.CustomControls;
using DalbeTro.Pages.Reporting.ActivityStatsParts.PanelParts;
using Xamarin.Forms;

namespace DalbeTro.Pages.Reporting.ActivityStatsParts.Base
{
    /// <summary>
    /// One card of an activity's stats: a header over the card's content (averages or a chart).
    /// A zoomable card opens its chart (a new ViewToDisplayOnZoom) full screen on the zoom page
    /// when tapped.
    /// </summary>
    public class StatCard : ContentView
    {
        /// <summary>
        /// The callback writes the new value straight into the private header label, so the header
        /// shows only text set through this property.
        /// </summary>
        public static readonly BindableProperty HeaderLabelProperty = BindableProperty.Create(nameof(HeaderLabel), typeof(string), typeof(StatCard),
            propertyChanged: (b, o, n) => ((StatCard)b)._header.Text = (string)n);
        public static readonly BindableProperty SubContentProperty = BindableProperty.Create(nameof(SubContent), typeof(View), typeof(StatCard),
            propertyChanged: (b, o, n) => ((StatCard)b)._content.Content = (View)n);
        /// <summary>
        /// False by default, so a card ignores taps until zoom is turned on.
        /// </summary>
        public static readonly BindableProperty BP_IsZoomEnabledProperty = BindableProperty.Create(nameof(BP_IsZoomEnabled), typeof(bool), typeof(StatCard), false);

        private readonly FieldHeaderLabel _header = new FieldHeaderLabel();
        private readonly ContentView _content = new ContentView();

        public StatCard()
        {
            Content = new StackLayout { Spacing = 4, Children = { _header, _content } };
            var tap = new TapGestureRecognizer();
            tap.Tapped += async (sender, e) =>
            {
                if (!BP_IsZoomEnabled || ViewToDisplayOnZoom == null)
                    return;
                // The type needs a public parameterless constructor, and the cast throws if it is
                // not a View.
                var chart = (View)Activator.CreateInstance(ViewToDisplayOnZoom);
                (chart as ChartPanelPartBase)?.EnableFullScreenMode(BindingContext);
                var zoomPage = new ZoomChartPage();
                zoomPage.AddChartPanel(chart);
                await Navigation.PushAsync(zoomPage);
            };
            GestureRecognizers.Add(tap);
        }

        public string HeaderLabel
        {
            get => (string)GetValue(HeaderLabelProperty);
            set => SetValue(HeaderLabelProperty, value);
        }

        public View SubContent
        {
            get => (View)GetValue(SubContentProperty);
            set => SetValue(SubContentProperty, value);
        }

        public bool BP_IsZoomEnabled
        {
            get => (bool)GetValue(BP_IsZoomEnabledProperty);
            set => SetValue(BP_IsZoomEnabledProperty, value);
        }

        /// <summary>
        /// The chart type shown full screen when the card is tapped.
        /// </summary>
        public Type ViewToDisplayOnZoom { get; set; }
    }
}
