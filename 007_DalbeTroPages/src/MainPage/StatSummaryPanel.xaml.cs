using System;
using System.Reflection;
using DalbeTro.Common.CustomControls;
using DalbeTro.Common.CustomControls.Base;
using DalbeTro.Common.Resources.Converters.Enums;
using DalbeTro.Pages.MainPage.Parts;
using DalbeTro.Pages.MainPage.Parts.StatParts;
using DalbeTro.ViewModels.Main;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace DalbeTro.Pages.MainPage
{
    public partial class StatSummaryPanel : Grid
    {
        private StatSummaryPanel thisControl;
        private cListView DailyAverageItems;
        private ActivityIndicator BusyIndicator;

        public StatSummaryPanel()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Builds the layout in code. Styles and templates are added to Resources before the
        /// children that look them up.
        /// </summary>
        private void InitializeComponent()
        {
            thisControl = this;

            var statResources = new ResourceDictionary();
            statResources.SetAndLoadSource(
                new Uri("/Pages/Reporting/ActivityStatsParts/Base/StatResources.xaml;assembly=DalbeTro", UriKind.RelativeOrAbsolute),
                "Pages/Reporting/ActivityStatsParts/Base/StatResources.xaml",
                typeof(StatSummaryPanel).GetTypeInfo().Assembly,
                null);

            SetBinding(BindingContextProperty, new Binding("StatSummaryViewModel", source: GetStaticResource("Locator")));
            Resources.Add(statResources);

            var valueLabelStyle = new Style(typeof(cLabel));
            valueLabelStyle.Setters.Add(new Setter { Property = Label.FontAttributesProperty, Value = FontAttributes.Bold });
            valueLabelStyle.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = new DynamicResource("FontSizeExtraExtraLarge") });
            valueLabelStyle.Setters.Add(new Setter { Property = Label.FontFamilyProperty, Value = new DynamicResource("FontFamilyValueRegular") });
            valueLabelStyle.Setters.Add(new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.Center });
            Resources.Add("ValueLabelStyle", valueLabelStyle);

            var cardLabelStyle = new Style(typeof(FieldHeaderLabel));
            cardLabelStyle.Setters.Add(new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.Center });
            cardLabelStyle.Setters.Add(new Setter { Property = View.MarginProperty, Value = new Thickness(0, -2, 0, 4) });
            cardLabelStyle.Setters.Add(new Setter { Property = Label.FontFamilyProperty, Value = new DynamicResource("FontFamilyLabelMedium") });
            cardLabelStyle.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = new DynamicResource("ColorValueText") });
            Resources.Add("CardLabelStyle", cardLabelStyle);

            var statItemTemplate = new ControlTemplate(new StatItemTemplateLoader { root = this }.LoadDataTemplate);
            Resources.Add("StatItemTemplate", statItemTemplate);
            Resources.Add("StatChartTemplate", new StatChartControlTemplate());

            var bottleFeedingStatTemplate = new DataTemplate(new BottleFeedingStatTemplateLoader { root = this }.LoadDataTemplate);
            Resources.Add("BottleFeedingStatTemplate", bottleFeedingStatTemplate);
            var breastFeedingStatTemplate = new DataTemplate(new BreastFeedingStatTemplateLoader { root = this }.LoadDataTemplate);
            Resources.Add("BreastFeedingStatTemplate", breastFeedingStatTemplate);
            var cryingStatTemplate = new DataTemplate(new CryingStatTemplateLoader { root = this }.LoadDataTemplate);
            Resources.Add("CryingStatTemplate", cryingStatTemplate);
            var diaperChangeStatTemplate = new DataTemplate(new DiaperChangeStatTemplateLoader { root = this }.LoadDataTemplate);
            Resources.Add("DiaperChangeStatTemplate", diaperChangeStatTemplate);
            var pumpingStatTemplate = new DataTemplate(new PumpingStatTemplateLoader { root = this }.LoadDataTemplate);
            Resources.Add("PumpingStatTemplate", pumpingStatTemplate);
            var solidFoodFeedingStatTemplate = new DataTemplate(new SolidFoodFeedingStatTemplateLoader { root = this }.LoadDataTemplate);
            Resources.Add("SolidFoodFeedingStatTemplate", solidFoodFeedingStatTemplate);
            var sleepingStatTemplate = new DataTemplate(new SleepingStatTemplateLoader { root = this }.LoadDataTemplate);
            Resources.Add("SleepingStatTemplate", sleepingStatTemplate);
            var tummyTimeStatTemplate = new DataTemplate(new TummyTimeStatTemplateLoader { root = this }.LoadDataTemplate);
            Resources.Add("TummyTimeStatTemplate", tummyTimeStatTemplate);

            var statSummaryTemplateSelector = new StatSummaryTemplateSelector
            {
                BottleFeedingTemplate = bottleFeedingStatTemplate,
                BreastFeedingTemplate = breastFeedingStatTemplate,
                CryingTemplate = cryingStatTemplate,
                DiaperChangeTemplate = diaperChangeStatTemplate,
                PumpingTemplate = pumpingStatTemplate,
                SolidFoodFeedingTemplate = solidFoodFeedingStatTemplate,
                SleepingTemplate = sleepingStatTemplate,
                TummyTimeTemplate = tummyTimeStatTemplate
            };
            Resources.Add("StatSummaryTemplateSelector", statSummaryTemplateSelector);

            RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });

            var dateRangePicker = new DateRangePicker();
            dateRangePicker.SetBinding(DateRangePicker.AvailableDateRangesProperty, new Binding("AvailableDateRanges"));
            dateRangePicker.SetBinding(DateRangePicker.SelectedDateRangeProperty, new Binding("SelectedDateRange", BindingMode.TwoWay));
            Children.Add(dateRangePicker);

            DailyAverageItems = new cListView();
            Grid.SetRow(DailyAverageItems, 1);
            DailyAverageItems.SetBinding(ListView.ItemsSourceProperty, new Binding("StatItems"));
            DailyAverageItems.HasUnevenRows = true;
            DailyAverageItems.SetBinding(VisualElement.IsVisibleProperty,
                new Binding("IsBusy", converter: (IValueConverter)GetStaticResource("InverseBooleanConverter")));
            DailyAverageItems.VerticalOptions = LayoutOptions.FillAndExpand;
            DailyAverageItems.SeparatorVisibility = SeparatorVisibility.None;
            DailyAverageItems.BackgroundColor = Color.Transparent;
            DailyAverageItems.ItemTemplate = statSummaryTemplateSelector;
            DailyAverageItems.SetBinding(ListView.SelectedItemProperty, new Binding("SelectedStatItem", BindingMode.TwoWay, source: thisControl));
            Children.Add(DailyAverageItems);

            BusyIndicator = new ActivityIndicator();
            Grid.SetRowSpan(BusyIndicator, 2);
            BusyIndicator.VerticalOptions = LayoutOptions.Center;
            BusyIndicator.HorizontalOptions = LayoutOptions.Center;
            BusyIndicator.SetBinding(ActivityIndicator.IsRunningProperty, new Binding("IsBusy"));
            BusyIndicator.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsBusy"));
            BusyIndicator.SetDynamicResource(ActivityIndicator.ColorProperty, "ColorPrimary");
            Children.Add(BusyIndicator);

            var syncingIndicator = new SyncingIndicator();
            Grid.SetRow(syncingIndicator, 1);
            syncingIndicator.Margin = new Thickness(0, 0, 0, -1);
            Children.Add(syncingIndicator);
        }

        /// <summary>
        /// Looks in this panel's own resources first, then falls back to the application-wide
        /// dictionary, whose indexer throws if the key is missing there too.
        /// </summary>
        private object GetStaticResource(string key)
        {
            if (Resources.TryGetValue(key, out var value))
            {
                return value;
            }

            return Application.Current.Resources[key];
        }
    }
}
