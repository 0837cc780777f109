/*
 * Builds the day-grouped journal list and opens a tapped entry for editing. The constructor binds
 * the panel to the locator's DailyJournalViewModel and registers a control template resource. It
 * then fills a selector with one content loader per activity kind, taken from XAML resources,
 * compiled template classes given this panel as parent value, or other loader methods of this
 * class. Finally it creates the list, binds it to JournalDayGroupItems and adds it to the grid.
 * EditActivityCommand finds the menu item, view model and input panel type for the activity, and
 * returns without effect if any lookup fails.
 */
using System;
using System.Linq;
using DalbeTro.Common.CustomControls.Base;
using DalbeTro.Pages.Base;
using FenraVel.Models.BabyCare;
using FenraVel.Models.DailyActivity;
using FenraVel.Models.Health;
using FenraVel.ViewModels.Main;
using Xamarin.Forms;

namespace DalbeTro.Pages.MainPage
{
    public partial class DailyJournalPanel : Grid
    {
        public DailyJournalPanel()
        {
            // This constructor never adds the resources that FromResource reads below, so they
            // must already be in Resources before those calls.
            InitializeComponent();

            // JournalItems gets no binding source of its own, so its ItemsSource binding resolves
            // against this context, which it inherits once added to the grid.
            SetBinding(BindingContextProperty, new Binding("DailyJournalViewModel", source: Application.Current.Resources["Locator"]));
            Resources.Add("JournalItemTemplate", new ControlTemplate(new JournalItemControlTemplate { parentValues = new object[] { this } }.LoadDataTemplate));

            // Lookup compares an item's exact runtime type, so a subclass of a registered kind
            // finds no template. Registering the same type twice keeps only the later loader.
            var selector = new JournalItemTemplateSelector();
            // The resource is resolved now, during construction, so a missing key fails here
            // rather than when a card is shown.
            selector.Add<BottleFeeding>(FromResource("BottleFeedingTemplate"));
            selector.Add<BreastFeeding>(LoadBreastFeedingJournalItem);
            selector.Add<DiaperChange>(new DiaperChangeItemTemplate { parentValues = new object[] { this } }.LoadDataTemplate);
            selector.Add<Crying>(new CryingItemTemplate { parentValues = new object[] { this } }.LoadDataTemplate);
            selector.Add<Pumping>(new PumpingItemTemplate { parentValues = new object[] { this } }.LoadDataTemplate);
            selector.Add<Sleeping>(new SleepingItemTemplate { parentValues = new object[] { this } }.LoadDataTemplate);
            // CreateSolidFoodFeedingTemplate runs once here; its CreateContent then runs for each
            // solid-food card.
            selector.Add<SolidFoodFeeding>(CreateSolidFoodFeedingTemplate().CreateContent);
            selector.Add<TummyTime>(FromResource("TummyTimeJournalItemTemplate"));
            selector.Add<BathTime>(CreateBathTimeJournalItem);
            selector.Add<Massage>(FromResource("MassageTemplate"));
            selector.Add<NailClipping>(new NailClippingItemTemplate { parentValues = new object[] { this } }.LoadDataTemplate);
            selector.Add<Playtime>(LoadPlaytimeJournalItem);
            selector.Add<OralCare>(LoadOralCareJournalItemTemplate);
            selector.Add<Outdoor>(new OutdoorItemTemplate { parentValues = new object[] { this } }.LoadDataTemplate);
            selector.Add<Reading>(FromResource("ReadingTemplate"));
            selector.Add<Illness>(CreateIllnessJournalItemTemplate().CreateContent);
            selector.Add<Supplement>(LoadSupplementJournalTemplate);

            // The journal: one group per day (its header from DailyJournalPanel.DayHeaderTemplate), one
            // card per activity of that day.
            JournalItems = new cListView
            {
                IsGroupingEnabled = true,
                HasUnevenRows = true,
                SeparatorVisibility = SeparatorVisibility.None,
                BackgroundColor = Color.Transparent,
                GroupHeaderTemplate = new DataTemplate(() => AsCell(new DayHeaderTemplate { parentValues = new object[] { this } }.LoadDataTemplate())),
                ItemTemplate = selector
            };
            JournalItems.SetBinding(ListView.ItemsSourceProperty, "JournalDayGroupItems");
            // Clearing the selection on every tap keeps a card from staying highlighted as
            // selected.
            JournalItems.ItemTapped += (sender, e) => JournalItems.SelectedItem = null;
            Children.Add(JournalItems);
        }

        private cListView JournalItems;

        /// <summary>
        /// A tapped card opens its entry for viewing and editing, as a row of its activity page's
        /// history does (ActivityMaintenancePage.EditActivity): the kind's view model, fresh as its
        /// menu item gives it, takes the entry, and its input panel is pushed with a Delete item.
        /// Leaving the page shows MainPage again, which reloads the journal.
        /// </summary>
        public Command<FenraVel.Contracts.Models.Activity.IActivity> EditActivityCommand => new Command<FenraVel.Contracts.Models.Activity.IActivity>(activity =>
        {
            if (activity == null)
                return;
            // The menu item must declare the activity's exact runtime type; an activity with no
            // matching menu item is ignored.
            var menuItem = App.Locator.GetAllAvailableMenuItems().FirstOrDefault(m => m.TypeOfActivity == activity.GetType());
            if (menuItem == null)
                return;
            // Runs before GetViewModelForMenuItem, so the view model fetched next is in whatever
            // state the action leaves it.
            menuItem.MenuItemAction?.Invoke();
            var vm = App.Locator.GetViewModelForMenuItem(menuItem.MenuItemId);
            // Each kind's input panel is named after it (BottleFeeding: BottleFeedingInputPanel).
            var inputPanelType = GetType().Assembly.GetTypes().FirstOrDefault(t => t.Name == activity.GetType().Name + "InputPanel");
            // Only simple type names are compared above, so the first type in this assembly with
            // that name is used whatever its namespace. A false result from SetViewEditActivity
            // also stops the push.
            if (vm == null || inputPanelType == null || !vm.SetViewEditActivity(activity))
                return;

            ActivityMaintenancePage.PushViewEditActivity(App.NavigationPage.Navigation, vm, inputPanelType, menuItem.DisplayName);
        });

        private Func<object> FromResource(string key)
        {
            // The cast throws if the key holds something other than a DataTemplate. The returned
            // delegate is bound to this one template, and each call builds fresh content.
            var template = (DataTemplate)Resources[key];
            return template.CreateContent;
        }

        /// <summary>
        /// List templates must produce cells. A TextCell passes through unchanged, while a Grid
        /// becomes the View of a new ViewCell. Any other non-View content fails the cast.
        /// </summary>
        private static object AsCell(object content) => content is Cell ? content : new ViewCell { View = (View)content };

        // State of the compiled templates (DailyJournalPanel.JournalItemTemplate, .DayHeaderTemplate,
        // .CryingTemplate, .DiaperChangeTemplate, .PumpingTemplate, .SleepingTemplate,
        // .NailClippingTemplate, .OutdoorTemplate).
        private sealed partial class JournalItemControlTemplate { internal object[] parentValues; }
        private sealed partial class DayHeaderTemplate { internal object[] parentValues; }
        private sealed partial class CryingItemTemplate { internal object[] parentValues; }
        private sealed partial class DiaperChangeItemTemplate { internal object[] parentValues; }
        private sealed partial class PumpingItemTemplate { internal object[] parentValues; }
        private sealed partial class SleepingItemTemplate { internal object[] parentValues; }
        private sealed partial class NailClippingItemTemplate { internal object[] parentValues; }
        private sealed partial class OutdoorItemTemplate { internal object[] parentValues; }

        /// <summary>
        /// Picks each journal card's template by the type of its activity; every card is a cell.
        /// </summary>
        private sealed class JournalItemTemplateSelector : DataTemplateSelector
        {
            private readonly System.Collections.Generic.Dictionary<Type, DataTemplate> _templates = new System.Collections.Generic.Dictionary<Type, DataTemplate>();

            /// <summary>
            /// load runs once for every cell the template creates, not once at registration.
            /// </summary>
            public void Add<T>(Func<object> load) => _templates[typeof(T)] = new DataTemplate(() => AsCell(load()));

            protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
            {
                // A non-JournalActivityItem item, or one whose Activity is null, finds no template
                // and reaches the throw, whose message then names no type.
                var activity = (item as JournalActivityItem)?.Activity;
                if (activity != null && _templates.TryGetValue(activity.GetType(), out var template))
                    return template;
                throw new ArgumentException("No journal template for " + activity?.GetType().Name);
            }
        }
    }
}
