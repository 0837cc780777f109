/*
 * Builds the glance panel in code on top of its XAML. The panel binds itself to the
 * GlanceViewModel exposed by the application's Locator resource and registers the card templates.
 * It lays out a header row holding a section picker and a date range picker. The second row holds
 * two overlapping views, the list of daily activity cards and a scrolling health section, and the
 * view model's visibility flags decide which one shows. A template selector picks each card's
 * template by item type, and tapping a card sends a message asking for that item's details pop-up.
 */
using FenraVel.Common.PCL.Models;
using FenraVel.Common.PCL.ViewModels;
using FenraVel.Common.Services;
using DalbeTro.Common;
using DalbeTro.Common.CustomControls.Base;
using DalbeTro.Pages.MainPage.Parts;
using FenraVel.Resx.Main;
using FenraVel.Resx.Reporting;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using FenraVel.Common.PCL.ViewModels.Main.GlanceParts;
using FenraVel.Common.PCL.ViewModels.Messages;
using FenraVel.Models.Enums.Setting;
using FenraVel.ViewModels.Main;
using FenraVel.ViewModels.Main.GlanceParts;

namespace DalbeTro.Pages.MainPage
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GlancePanel : Grid
    {
        public GlancePanel()
        {
            // InitializeComponent must run first, because it builds the XAML tree and its
            // resources, including the health item data template; the setup calls below would
            // otherwise find none of them.
            InitializeComponent();

            // Binding context is set before UI and logic setup so those steps run against it.
            SetupBindingContext();
            SetupUi();
            SetupLogic();
        }

        private GlanceViewModel ViewModel => BindingContext as GlanceViewModel;

        /// <summary>
        /// A tap on a card shows that activity's details pop-up.
        /// </summary>
        public Command<GlanceItem> DisplayGlanceItemDetailsPopUpCommand => new Command<GlanceItem>(item =>
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(new DisplayGlanceDetailsMessage(item, GlanceItemDetailActionEnum.ShowPopUp)));

        private void SetupBindingContext()
        {
            // The context is bound rather than assigned, so the panel follows the Locator's
            // GlanceViewModel property. Every path binding that SetupUi sets later, such as
            // "GlanceSections" and "GlanceItems", resolves against this context.
            SetBinding(BindingContextProperty, new Binding("GlanceViewModel", source: Application.Current.Resources["Locator"]));
        }

        /// <summary>
        /// The templates the cards use, then the panel body: the section and date range pickers,
        /// the daily activity cards and the health cards.
        /// </summary>
        private void SetupUi()
        {
            // These panel-level templates must exist before the selector below and the tiles it
            // creates look them up. Each template loader gets this panel in its parentValues.
            Resources.Add("GlanceItemTemplate", CreateGlanceTileTemplate());
            Resources.Add("GlanceHealthItemTemplate", new ControlTemplate(new HealthTileTemplate { parentValues = new object[] { this } }.LoadDataTemplate));
            var lastOccurredPanelTemplate = new ControlTemplate(new LastOccurredPanelTemplate { parentValues = new object[] { this } }.LoadDataTemplate);
            Resources.Add("GlanceItemLastOccurredPanelTemplate", lastOccurredPanelTemplate);
            var reminderPanelTemplate = new ControlTemplate(new EventReminderPanelTemplate { parentValues = new object[] { this } }.LoadDataTemplate);
            Resources.Add("GlanceItemEventReminderPanelTemplate", reminderPanelTemplate);
            // The tile template (GlancePanel.TileTemplate) looks the last-occurred and reminder panel
            // templates up among the application resources.
            if (!Application.Current.Resources.ContainsKey("GlanceItemLastOccurredPanelTemplate"))
                Application.Current.Resources.Add("GlanceItemLastOccurredPanelTemplate", lastOccurredPanelTemplate);
            // Each key is added only when absent, so a second panel reuses the first panel's
            // templates instead of failing on a duplicate key.
            if (!Application.Current.Resources.ContainsKey("GlanceItemEventReminderPanelTemplate"))
                Application.Current.Resources.Add("GlanceItemEventReminderPanelTemplate", reminderPanelTemplate);

            // Diaper changes use the XAML template found by key, and the other templates are built
            // in code. Item types not listed fall to OtherTemplate, which is also reused below to
            // draw the temperature card.
            var selector = new GlanceItemTemplateSelector
            {
                DiaperChangeTemplate = (DataTemplate)Resources["DiaperChangeTemplate"],
                BottleFeedingTemplate = new DataTemplate(new GlanceItemTemplateLoader { parentValues = new object[] { this } }.LoadDataTemplate),
                BreastFeedingTemplate = new DataTemplate(LoadBreastFeedingGlanceTemplate),
                CryingTemplate = new DataTemplate(LoadDataTemplate),
                PumpingTemplate = LoadDataTemplate(this),
                SleepingTemplate = new DataTemplate(CreateSleepingGlanceItemCell),
                TummyTimeTemplate = new DataTemplate(LoadTummyTimeGlanceTemplate),
                OtherTemplate = new DataTemplate(LoadOtherGlanceTemplate)
            };

            // Row 0 sizes to the header. Row 1 takes the remaining height and is shared by the
            // list and the health section.
            RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

            var sectionPicker = new cPicker();
            sectionPicker.SetBinding(Picker.ItemsSourceProperty, "GlanceSections");
            // The binding is two-way, so choosing a section writes SelectedSectionIndex back to
            // the view model.
            sectionPicker.SetBinding(Picker.SelectedIndexProperty, "SelectedSectionIndex", BindingMode.TwoWay);
            var dateRangePicker = new DateRangePicker();
            // The header's two column definitions default to star width, so the section picker and
            // the date range picker split the header evenly.
            Grid.SetColumn(dateRangePicker, 1);
            dateRangePicker.SetBinding(DateRangePicker.AvailableDateRangesProperty, "DateRange");
            dateRangePicker.SetBinding(DateRangePicker.SelectedDateRangeProperty, "SelectedDateRange", BindingMode.TwoWay);
            var header = new Grid { Margin = new Thickness(16, 4), ColumnDefinitions = { new ColumnDefinition(), new ColumnDefinition() } };
            header.Children.Add(sectionPicker);
            header.Children.Add(dateRangePicker);
            Children.Add(header);

            // The list is created here and not in XAML, so SetupLogic must run after SetupUi;
            // otherwise its ItemTapped hook would meet a null field.
            GlanceItemsListView = new cListView
            {
                HasUnevenRows = true,
                SeparatorVisibility = SeparatorVisibility.None,
                BackgroundColor = Color.Transparent,
                ItemTemplate = selector
            };
            Grid.SetRow(GlanceItemsListView, 1);
            GlanceItemsListView.SetBinding(ListView.ItemsSourceProperty, "GlanceItems");
            GlanceItemsListView.SetBinding(IsVisibleProperty, "IsDailyActivitiesSectionVisible");
            Children.Add(GlanceItemsListView);

            // Medications and conditions are bindable stacks inside one scroll view, so they size
            // to their content and scroll together with the temperature card.
            var medications = new StackLayout();
            BindableLayout.SetItemTemplate(medications, (DataTemplate)Resources["GlanceMedicationItemTemplate"]);
            medications.SetBinding(BindableLayout.ItemsSourceProperty, "HealthSummary.IllnessMedications");
            var conditions = new StackLayout();
            // Both item templates are read by key from the panel's XAML resources, which
            // InitializeComponent has already loaded.
            BindableLayout.SetItemTemplate(conditions, (DataTemplate)Resources["GlanceHealthItemDataTemplate"]);
            conditions.SetBinding(BindableLayout.ItemsSourceProperty, "HealthSummary.IllnessConditions");
            var temperature = new ContentView();
            // The temperature card gets its own binding context, the illness temperature, and
            // reuses the plain tile from OtherTemplate. CreateContent yields the ViewCell built by
            // LoadOtherGlanceTemplate, and its View is taken out so that a ContentView can host
            // it.
            temperature.SetBinding(BindingContextProperty, "HealthSummary.IllnessTemperature");
            temperature.Content = ((ViewCell)selector.OtherTemplate.CreateContent()).View;
            var healthSection = new ScrollView { Content = new StackLayout { Children = { temperature, medications, conditions } } };
            Grid.SetRow(healthSection, 1);
            healthSection.SetBinding(IsVisibleProperty, "IsHealthSectionVisible");
            Children.Add(healthSection);
        }

        /// <summary>
        /// A tapped card opens its details pop-up and does not stay selected.
        /// </summary>
        private void SetupLogic()
        {
            // Selection is cleared before the message is sent, and a tapped item that is not a
            // GlanceItem raises no message.
            GlanceItemsListView.ItemTapped += (sender, e) =>
            {
                GlanceItemsListView.SelectedItem = null;
                if (e.Item is GlanceItem item)
                    DisplayGlanceItemDetailsPopUpCommand.Execute(item);
            };
        }

        private cListView GlanceItemsListView;

        /// <summary>
        /// Activities with no card of their own (solid food, all feedings, supplements, baby care,
        /// temperature) show the plain tile: when they last occurred and their reminder.
        /// </summary>
        private object LoadOtherGlanceTemplate()
        {
            // The tile's look comes from the GlanceItemTemplate resource added at the start of
            // SetupUi, so this loader only works after that registration. The "." binding hands
            // the whole row item to the view.
            var itemView = new GlanceItemView { ControlTemplate = (ControlTemplate)Resources["GlanceItemTemplate"] };
            itemView.SetBinding(GlanceItemView.BP_GlanceItemProperty, ".");
            return new ViewCell { View = itemView };
        }

        // State of the compiled templates (GlancePanel.xaml.cs, .HealthTileTemplate,
        // .EventReminderPanelTemplate, .BottleFeedingTemplate).
        private sealed partial class LastOccurredPanelTemplate { internal object[] parentValues; }
        private sealed partial class HealthTileTemplate { internal object[] parentValues; }
        private sealed partial class EventReminderPanelTemplate { internal object[] parentValues; }
        private sealed partial class GlanceItemTemplateLoader { internal object[] parentValues; }
    }

    /// <summary>
    /// Picks each glance card's template by the type of its item.
    /// </summary>
    public class GlanceItemTemplateSelector : DataTemplateSelector
    {
        public DataTemplate DiaperChangeTemplate { get; set; }
        public DataTemplate BottleFeedingTemplate { get; set; }
        public DataTemplate BreastFeedingTemplate { get; set; }
        public DataTemplate CryingTemplate { get; set; }
        public DataTemplate PumpingTemplate { get; set; }
        public DataTemplate SleepingTemplate { get; set; }
        public DataTemplate TummyTimeTemplate { get; set; }
        public DataTemplate OtherTemplate { get; set; }

        /// <summary>
        /// Type tests run top to bottom and the first match wins, so a subclass of a listed type
        /// gets the first listed base it matches. A null item matches no type pattern and gets
        /// OtherTemplate.
        /// </summary>
        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            switch (item)
            {
                case DiaperChangeGlanceItem _: return DiaperChangeTemplate;
                case BottleFeedingGlanceItem _: return BottleFeedingTemplate;
                case BreastFeedingGlanceItem _: return BreastFeedingTemplate;
                case CryingGlanceItem _: return CryingTemplate;
                case PumpingGlanceItem _: return PumpingTemplate;
                case SleepingGlanceItem _: return SleepingTemplate;
                case TummyTimeGlanceItem _: return TummyTimeTemplate;
                default: return OtherTemplate;
            }
        }
    }
}
