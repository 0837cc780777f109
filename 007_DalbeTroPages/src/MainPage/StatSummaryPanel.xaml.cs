/*
 * Builds a statistics summary view in code: a date range picker above a list of per-activity stat
 * cards, with a busy spinner and a syncing indicator laid over it. Its data context is the
 * StatSummaryViewModel read from the Locator resource. StatSummaryTemplateSelector turns each list
 * item into a card by choosing one of eight DataTemplates stored as panel resources. Each template
 * is built on demand by a small loader class that holds the panel, so cards can look up styles and
 * templates through GetStaticResource. The SelectedStatItem property clears any selection as soon
 * as it happens.
 */
using System;
using System.Reflection;
using DalbeTro.Common.CustomControls;
using DalbeTro.Common.CustomControls.Base;
using DalbeTro.Common.Resources.Converters.Enums;
using DalbeTro.Pages.MainPage.Parts;
using DalbeTro.Pages.MainPage.Parts.StatParts;
using FenraVel.Common.PCL.ViewModels.Main.StatSummaryParts;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace DalbeTro.Pages.MainPage
{
    public partial class StatSummaryPanel : Grid
    {
        /// <summary>
        /// Holds this panel so the SelectedStatItem binding can name it as its source and not
        /// resolve against the view model in BindingContext.
        /// </summary>
        private StatSummaryPanel thisControl;
        /// <summary>
        /// Kept as a field so the SelectedStatItem setter can reset its selection.
        /// </summary>
        private cListView DailyAverageItems;
        private ActivityIndicator BusyIndicator;

        public StatSummaryPanel()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Order matters here. The binding context is set before statResources is merged, so
        /// Locator must come from the panel's own Resources or the application's. The styles and
        /// templates go in before the list is created, because the selector and the cards read them
        /// as resources. Row 0 is sized to the picker and row 1 takes the rest. The list shows when
        /// IsBusy is false, through InverseBooleanConverter, while the spinner spans both rows and
        /// shows only when IsBusy is true, so the two alternate. The syncing indicator sits in row
        /// 1 over the list.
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
        /// Checks the panel's Resources first, which include the merged statResources once added.
        /// If the key is not there, it falls back to the application-wide dictionary, whose indexer
        /// throws when the key is absent there too.
        /// </summary>
        private object GetStaticResource(string key)
        {
            if (Resources.TryGetValue(key, out var value))
            {
                return value;
            }

            return Application.Current.Resources[key];
        }

        /// <summary>
        /// Always reads back null, so a tapped card does not stay selected.
        /// </summary>
        public object SelectedStatItem
        {
            // The getter always returns null, so the two-way binding starts the list with nothing
            // selected.
            get => null;
            set
            {
                // A tap pushes the item in, and clearing SelectedItem pushes null straight back
                // through the binding. The null check ends that round trip instead of looping.
                if (value != null)
                    DailyAverageItems.SelectedItem = null;
            }
        }

        #region Templates the hand-written InitializeComponent loads

        // The card frame with the activity icon (StatSummaryPanel.StatItemTemplate).
        private sealed class StatItemTemplateLoader
        {
            internal StatSummaryPanel root;
            /// <summary>
            /// The ControlTemplate calls this each time it is applied, so every card gets a fresh
            /// frame built from LoadStatItemTemplate.
            /// </summary>
            internal object LoadDataTemplate() => root.LoadStatItemTemplate().CreateContent();
        }

        // StatSummaryPanel.BottleFeedingTemplate
        private sealed class BottleFeedingStatTemplateLoader
        {
            internal StatSummaryPanel root;
            internal object LoadDataTemplate() => root.CreateBottleFeedingStatTemplate().CreateContent();
        }

        // StatSummaryPanel.BreastFeedingTemplate
        private sealed class BreastFeedingStatTemplateLoader
        {
            internal StatSummaryPanel root;
            internal object LoadDataTemplate() => root.CreateBreastFeedingStatTemplate().CreateContent();
        }

        // StatSummaryPanel.CryingTemplate
        private sealed partial class CryingStatTemplate
        {
            internal object[] parentValues;
        }

        private sealed class CryingStatTemplateLoader
        {
            internal StatSummaryPanel root;
            /// <summary>
            /// Builds a new CryingStatTemplate on each call and passes the panel as the only
            /// element of parentValues.
            /// </summary>
            internal object LoadDataTemplate() => new CryingStatTemplate { parentValues = new object[] { root } }.LoadDataTemplate();
        }

        // StatSummaryPanel.DiaperChangeTemplate
        private sealed partial class DiaperChangeStatTemplate
        {
            internal object[] parentValues;
        }

        private sealed class DiaperChangeStatTemplateLoader
        {
            internal StatSummaryPanel root;
            internal object LoadDataTemplate() => new DiaperChangeStatTemplate { parentValues = new object[] { root } }.LoadDataTemplate();
        }

        // StatSummaryPanel.PumpingTemplate
        private sealed class PumpingStatTemplateLoader
        {
            internal StatSummaryPanel root;
            internal object LoadDataTemplate() => ((DataTemplate)root.LoadDataTemplate()).CreateContent();
        }

        // StatSummaryPanel.SolidFoodFeedingTemplate
        private sealed class SolidFoodFeedingStatTemplateLoader
        {
            internal StatSummaryPanel root;
            internal object LoadDataTemplate() => new SolidFoodFeedingStatTemplate { parentValues = new object[] { root } }.LoadDataTemplate();
        }

        // StatSummaryPanel.TummyTimeTemplate
        private sealed class TummyTimeStatTemplateLoader
        {
            internal StatSummaryPanel root;
            internal object LoadDataTemplate() => root.CreateTummyTimeItemTemplate().CreateContent();
        }

        /// <summary>
        /// The sleeping card: total, overnight and nap sleep per day, each over its daily chart.
        /// </summary>
        private sealed class SleepingStatTemplateLoader
        {
            internal StatSummaryPanel root;

            internal object LoadDataTemplate()
            {
                // The card frame comes from the StatItemTemplate resource, and the sleeping icon
                // is resolved from its path with no service provider.
                var itemView = new StatSummaryItemView
                {
                    ControlTemplate = (ControlTemplate)root.GetStaticResource("StatItemTemplate"),
                    BP_IconSource = (ImageSource)new ImageResourceExtension { Source = FenraVel.Common.Services.GlobalConstants.IconPaths.DailyActivities.Sleeping }.ProvideValue(null)
                };
                // Binding to "." hands the whole summary item, which is the cell's binding
                // context, to the item view.
                itemView.SetBinding(StatSummaryItemView.BP_StatItemProperty, ".");

                var grid = new Grid { ColumnSpacing = 0, RowSpacing = 0 };
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                // The first two rows size to the value and the caption. Each chart gets a fixed
                // 75-unit row, and the three star columns split the width equally.
                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(75) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

                AddColumn(grid, 0, "DailySleepLength", FenraVel.Resx.Main.Locale_StatSummary.Sleeping_Total, "DailyTotals");
                AddColumn(grid, 1, "OvernightSleepLength", FenraVel.Resx.Main.Locale_StatSummary.Sleeping_Overnight, "OvernightSessions");
                AddColumn(grid, 2, "NapSleepLength", FenraVel.Resx.Main.Locale_StatSummary.Sleeping_Nap, "NapSessions");

                itemView.Content = grid;
                // The result is wrapped in a ViewCell because a ListView template must produce a
                // Cell.
                return new ViewCell { View = itemView };
            }

            private void AddColumn(Grid grid, int column, string lengthPath, string caption, string chartPath)
            {
                var value = new cLabel { Style = (Style)root.GetStaticResource("ValueLabelStyle") };
                // Formats the bound length as hours, a literal colon and two-digit minutes, so a
                // TimeSpan of 1 h 5 min reads "1:05".
                value.SetBinding(Label.TextProperty, new Binding(lengthPath, stringFormat: "{0:h\\:mm}"));
                Grid.SetColumn(value, column);
                grid.Children.Add(value);

                var header = new FieldHeaderLabel { Text = caption, Style = (Style)root.GetStaticResource("CardLabelStyle") };
                Grid.SetRow(header, 1);
                Grid.SetColumn(header, column);
                grid.Children.Add(header);

                var chart = new StatChartView();
                Grid.SetRow(chart, 2);
                Grid.SetColumn(chart, column);
                // A dynamic resource resolves "StatChartTemplate" through the element's resource
                // chain, which includes the panel's entry once the cell is attached.
                chart.SetDynamicResource(TemplatedView.ControlTemplateProperty, "StatChartTemplate");
                // The chart for each column binds to its own series, such as DailyTotals or
                // NapSessions, on the summary item.
                chart.SetBinding(StatChartView.ItemSourceProperty, chartPath);
                grid.Children.Add(chart);
            }
        }

        #endregion
    }

    /// <summary>
    /// Picks each stat card's template by the type of its summary item.
    /// </summary>
    public class StatSummaryTemplateSelector : DataTemplateSelector
    {
        /// <summary>
        /// All eight templates are assigned in InitializeComponent. One left unset makes the
        /// selector return null for its item type.
        /// </summary>
        public DataTemplate BottleFeedingTemplate { get; set; }
        public DataTemplate BreastFeedingTemplate { get; set; }
        public DataTemplate CryingTemplate { get; set; }
        public DataTemplate DiaperChangeTemplate { get; set; }
        public DataTemplate PumpingTemplate { get; set; }
        public DataTemplate SolidFoodFeedingTemplate { get; set; }
        public DataTemplate SleepingTemplate { get; set; }
        public DataTemplate TummyTimeTemplate { get; set; }

        /// <summary>
        /// Matches on the item's runtime type, and the first matching case wins. A null item or an
        /// unlisted type throws, so the list fails when it creates that cell. For null, nothing
        /// follows "for" in the message.
        /// </summary>
        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            switch (item)
            {
                case BottleFeedingStatSummaryItem _: return BottleFeedingTemplate;
                case BreastFeedingStatSummaryItem _: return BreastFeedingTemplate;
                case CryingStatSummaryItem _: return CryingTemplate;
                case DiaperChangeStatSummaryItem _: return DiaperChangeTemplate;
                case PumpingStatSummaryItem _: return PumpingTemplate;
                case SolidFoodFeedingStatSummaryItem _: return SolidFoodFeedingTemplate;
                case SleepingStatSummaryItem _: return SleepingTemplate;
                case TummyTimeStatSummaryItem _: return TummyTimeTemplate;
                default: throw new ArgumentException("No stat template for " + item?.GetType().Name);
            }
        }
    }
}
