/*
 * Builds the list cell for one event row on the events management page entirely in code, without
 * XAML. The cell binds to a row item that holds an Event plus extra display properties. Bindings
 * and triggers then choose what shows: a dimmed look for inactive events, a header, one details
 * grid per event type chosen by comparing Event.Type, and a reminder icon laid over the content.
 * Every converter is looked up by key, first in the page held in root and then in the application
 * resources, so root must be set before LoadDataTemplate runs. Key elements are registered in a
 * name scope owned by each cell.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

using FenraVel.Models;
using FenraVel.Models.Enums.Event;
using FenraVel.Resx.Enums;
using FenraVel.Resx.Event;
using FenraVel.Resx.Shared.DayTimeInterval;
using FenraVel.Contracts.Services;
using FenraVel.Contracts.Services.Stores;
using FenraVel.Contracts.Services.Stores.ApplicationSettings;
using FenraVel.Common.Services;

using DalbeTro.Common;
using DalbeTro.Common.CustomControls;
using DalbeTro.Common.CustomControls.Base;

namespace DalbeTro.Pages.Event
{
	public partial class ManageEventsPage : cBasePage
    {
        private sealed partial class EventCellTemplate
        {
            /// <summary>
            /// Called once per cell, so every call builds a new, independent view tree. It returns
            /// object so it can serve as a DataTemplate factory, the same way the nested interval
            /// template is used below.
            /// </summary>
            internal object LoadDataTemplate()
            {
                var cell = new ViewCell();
                // Each cell gets its own name scope, so the five names registered at the end never
                // clash across the many cells of the list.
                var nameScope = new NameScope();
                NameScope.SetNameScope(cell, nameScope);

                var rootGrid = new Grid { Padding = new Thickness(16d, 10d, 16d, 14d) };
                // Dims the whole row to half opacity while Event.IsActive is false. Leaving that
                // state undoes the setter, so no trigger for the true case is needed.
                var inactiveTrigger = new DataTrigger(typeof(Grid))
                {
                    Binding = new Binding("Event.IsActive"),
                    Value = "False"
                };
                inactiveTrigger.Setters.Add(new Setter { Property = VisualElement.OpacityProperty, Value = 0.5 });
                rootGrid.Triggers.Add(inactiveTrigger);

                var contentStack = new StackLayout { Spacing = 0d };

                // Header: menu item, custom label and sleep interval start hint
                var headerGrid = new Grid { Margin = new Thickness(0d, 0d, 0d, 5d) };
                // Narrowing the context to Event makes the header's short paths (MenuItem,
                // CustomLabel, Type) resolve against the event and not the row item.
                headerGrid.SetBinding(BindableObject.BindingContextProperty, "Event");
                headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1d, GridUnitType.Star) });

                var menuItemLabel = CreateHeaderLabel();
                menuItemLabel.SetBinding(Label.TextProperty, new Binding("MenuItem", converter: Converter("ValidMenuItemsEnumToStringForEventConverter")));
                headerGrid.Children.Add(menuItemLabel);

                var customLabel = CreateHeaderLabel();
                customLabel.SetBinding(Label.TextProperty, new Binding("CustomLabel"));
                Grid.SetColumn(customLabel, 1);
                // Visibility depends on CustomLabel passed through the StringEmptyToBoolConverter
                // resource, so the second column can collapse when there is no label.
                customLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("CustomLabel", converter: Converter("StringEmptyToBoolConverter")));
                headerGrid.Children.Add(customLabel);

                var intervalStartLabel = CreateHeaderLabel();
                // Binding "." to a fixed localized string exists only to apply the format: a
                // resource text "X" shows as "(X)".
                intervalStartLabel.SetBinding(Label.TextProperty, new Binding(".", stringFormat: "({0})", source: Locale_Enums.EventRecurringIntervalStartMethod_Sleeping_InProcessStartedAt_WakeUp));
                Grid.SetColumn(intervalStartLabel, 2);
                // Hidden by default. The MultiTrigger below makes it visible only while all three
                // conditions hold together: menu item Sleeping, type Recurring, and start method
                // InProcessStartedAt.
                intervalStartLabel.IsVisible = false;
                var intervalStartTrigger = new MultiTrigger(typeof(cLabel));
                intervalStartTrigger.Conditions.Add(new BindingCondition { Binding = new Binding("MenuItem"), Value = ValidMenuItems.Sleeping });
                intervalStartTrigger.Conditions.Add(new BindingCondition { Binding = new Binding("Type"), Value = EventType.Recurring });
                intervalStartTrigger.Conditions.Add(new BindingCondition { Binding = new Binding("RecurringEventIntervalStartMethod"), Value = IntervalStartMethod.InProcessStartedAt });
                intervalStartTrigger.Setters.Add(new Setter { Property = VisualElement.IsVisibleProperty, Value = true });
                intervalStartLabel.Triggers.Add(intervalStartTrigger);
                headerGrid.Children.Add(intervalStartLabel);

                contentStack.Children.Add(headerGrid);

                var inactiveLabel = new cLabel
                {
                    Text = Locale_ManageEvents.Inactive_Label,
                    HorizontalOptions = LayoutOptions.End
                };
                // The path is Event.IsActive here because this stack still has the row item as its
                // context. The inverse converter shows the label only for inactive events.
                inactiveLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("Event.IsActive", converter: Converter("InverseBooleanConverter")));
                contentStack.Children.Add(inactiveLabel);

                var extendedDetailsStack = new StackLayout
                {
                    Spacing = 0d,
                    Margin = new Thickness(0d, 0d, 0d, 10d)
                };
                // The whole extended-details block, caption included, depends on the row item's
                // HasExtendedActivityDetailsLabel flag.
                extendedDetailsStack.SetBinding(VisualElement.IsVisibleProperty, new Binding("HasExtendedActivityDetailsLabel"));
                extendedDetailsStack.Children.Add(new SubtleLabel { Text = Locale_AddEdit_Event.ExtendedActivityData_Details_Label });
                var extendedDetailsLabel = new cLabel();
                extendedDetailsLabel.SetBinding(Label.TextProperty, new Binding("ExtendedActivityDetailsLabel"));
                extendedDetailsStack.Children.Add(extendedDetailsLabel);
                contentStack.Children.Add(extendedDetailsStack);

                // One-time event
                var oneTimeDetails = CreateDetailsGrid("OneTime");
                oneTimeDetails.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                oneTimeDetails.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                // Star sizing splits the width 2:3. For example, 300 units become 120 for the type
                // column and 180 for the date column.
                oneTimeDetails.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2d, GridUnitType.Star) });
                oneTimeDetails.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(3d, GridUnitType.Star) });

                oneTimeDetails.Children.Add(new SubtleLabel { Text = Locale_AddEdit_Event.Type_Label });
                var oneTimeTypeLabel = CreateEventTypeLabel();
                Grid.SetRow(oneTimeTypeLabel, 1);
                oneTimeDetails.Children.Add(oneTimeTypeLabel);

                var occurringLabel = new SubtleLabel { Text = Locale_ManageEvents.Occurring_Label };
                Grid.SetColumn(occurringLabel, 1);
                oneTimeDetails.Children.Add(occurringLabel);

                var startDateLabel = new cLabel();
                // Both placeholders format the same StartDate: abbreviated weekday, day and
                // abbreviated month, then the culture's short time, for example "Tue 5 Mar 3:30
                // PM" under an en-US culture.
                startDateLabel.SetBinding(Label.TextProperty, new Binding("StartDate", stringFormat: "{0:ddd d MMM} {0:t}"));
                Grid.SetColumn(startDateLabel, 1);
                Grid.SetRow(startDateLabel, 1);
                oneTimeDetails.Children.Add(startDateLabel);

                contentStack.Children.Add(oneTimeDetails);

                // Daily event
                var dailyDetails = CreateDetailsGrid("Daily");
                dailyDetails.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                dailyDetails.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                dailyDetails.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                dailyDetails.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                dailyDetails.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2d, GridUnitType.Star) });
                dailyDetails.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(3d, GridUnitType.Star) });

                dailyDetails.Children.Add(new SubtleLabel { Text = Locale_AddEdit_Event.Type_Label });
                var dailyTypeLabel = CreateEventTypeLabel();
                Grid.SetRow(dailyTypeLabel, 1);
                dailyDetails.Children.Add(dailyTypeLabel);

                var timeOfDayCaption = new SubtleLabel { Text = Locale_AddEdit_Event.OccursDaily_TimeOfDay_Label };
                Grid.SetColumn(timeOfDayCaption, 1);
                dailyDetails.Children.Add(timeOfDayCaption);

                var timeOfDayLabel = new cLabel();
                // DailyOccurAtTimeOfDay is turned into display text by the converter keyed
                // TimeSpanToTimeOfDayStringConverter.
                timeOfDayLabel.SetBinding(Label.TextProperty, new Binding("DailyOccurAtTimeOfDay", converter: Converter("TimeSpanToTimeOfDayStringConverter")));
                Grid.SetColumn(timeOfDayLabel, 1);
                Grid.SetRow(timeOfDayLabel, 1);
                dailyDetails.Children.Add(timeOfDayLabel);

                var daysOfWeekCaption = new SubtleLabel
                {
                    Text = Locale_DayTimeInterval.DaysOfWeek_Label,
                    Margin = new Thickness(0d, 8d, 0d, 0d)
                };
                // Row 2 spanning both columns gives the days list full width. The caption's top
                // margin of 8 separates it from the time row above.
                Grid.SetRow(daysOfWeekCaption, 2);
                Grid.SetColumnSpan(daysOfWeekCaption, 2);
                dailyDetails.Children.Add(daysOfWeekCaption);

                var daysOfWeekLabel = new cLabel();
                // The converter gets the parameter "Short", which is passed through as is to the
                // DaysOfWeekToStringConverter resource.
                daysOfWeekLabel.SetBinding(Label.TextProperty, new Binding("DailyDaysOfWeek", converter: Converter("DaysOfWeekToStringConverter"), converterParameter: "Short"));
                Grid.SetRow(daysOfWeekLabel, 3);
                Grid.SetColumnSpan(daysOfWeekLabel, 2);
                dailyDetails.Children.Add(daysOfWeekLabel);

                contentStack.Children.Add(dailyDetails);

                // Recurring event
                var recurringDetails = CreateDetailsGrid("Recurring");
                recurringDetails.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                recurringDetails.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                recurringDetails.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                // Unlike the other two grids, the recurring grid splits its columns equally.
                recurringDetails.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1d, GridUnitType.Star) });
                recurringDetails.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1d, GridUnitType.Star) });

                recurringDetails.Children.Add(new SubtleLabel { Text = Locale_AddEdit_Event.Type_Label });
                var recurringTypeLabel = CreateEventTypeLabel();
                Grid.SetRow(recurringTypeLabel, 1);
                recurringDetails.Children.Add(recurringTypeLabel);

                var recurringCaption = new SubtleLabel { Text = Locale_ManageEvents.Recurring_Label };
                Grid.SetColumn(recurringCaption, 1);
                recurringDetails.Children.Add(recurringCaption);

                var frequencyLabel = new cLabel();
                frequencyLabel.SetBinding(Label.TextProperty, new Binding("FormattedRecurringFrequency"));
                Grid.SetColumn(frequencyLabel, 1);
                Grid.SetRow(frequencyLabel, 1);
                recurringDetails.Children.Add(frequencyLabel);

                // Lists the event's ActiveDayTimeIntervals below the frequency, spanning both
                // columns.
                var intervalsRepeater = new RepeaterView();
                Grid.SetRow(intervalsRepeater, 2);
                Grid.SetColumnSpan(intervalsRepeater, 2);
                intervalsRepeater.SetBinding(RepeaterView.ItemsSourceProperty, new Binding("ActiveDayTimeIntervals"));
                // Padding is set through Layout.PaddingProperty with SetValue, which puts 10 units
                // of space above the first interval.
                intervalsRepeater.SetValue(Xamarin.Forms.Layout.PaddingProperty, new Thickness(0d, 10d, 0d, 0d));
                var intervalTemplate = new DayTimeIntervalTemplate();
                // The nested template receives the same root, so its converter lookups search the
                // same page resources first.
                intervalTemplate.root = root;
                // Passing the method rather than a built view means every interval item gets its
                // own fresh view tree.
                intervalsRepeater.SetValue(RepeaterView.ItemTemplateProperty, new DataTemplate(intervalTemplate.LoadDataTemplate));
                recurringDetails.Children.Add(intervalsRepeater);

                contentStack.Children.Add(recurringDetails);

                rootGrid.Children.Add(contentStack);

                // Reminder indicator
                var reminderIndicator = new Grid
                {
                    Margin = new Thickness(4d),
                    HorizontalOptions = LayoutOptions.End,
                    VerticalOptions = LayoutOptions.Center
                };
                // The indicator is shown only for active events. Inactive ones already show the
                // text label.
                reminderIndicator.SetBinding(VisualElement.IsVisibleProperty, new Binding("Event.IsActive"));

                var reminderInactive = new IconView();
                reminderInactive.SetValue(IconView.SourceProperty, GlobalConstants.IconPaths.Settings.EventReminderInactive);
                // A dynamic resource makes the icon colour follow later changes to the LabelColor
                // resource, such as a theme switch.
                reminderInactive.SetDynamicResource(IconView.ForegroundProperty, "LabelColor");
                reminderInactive.WidthRequest = 30d;
                reminderInactive.HeightRequest = 30d;
                // IsReminderActive is read from the row item, because the indicator keeps the
                // cell's context. The half-opacity icon appears only while it is false.
                reminderInactive.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsReminderActive", converter: Converter("InverseBooleanConverter")));
                reminderInactive.Opacity = 0.5;
                reminderIndicator.Children.Add(reminderInactive);

                rootGrid.Children.Add(reminderIndicator);

                // Lookups by name must use these exact strings, including "RecuringDetails" as it
                // is written here.
                RegisterName(nameScope, "OneTimeDetails", oneTimeDetails);
                RegisterName(nameScope, "DailyDetails", dailyDetails);
                RegisterName(nameScope, "RecuringDetails", recurringDetails);
                RegisterName(nameScope, "ReminderIndicator", reminderIndicator);
                RegisterName(nameScope, "ReminderInactive", reminderInactive);

                cell.View = rootGrid;
                return cell;
            }

            /// <summary>
            /// Shared styling for the three header labels: a bold font from the FontFamilyLabelBold
            /// resource, the ExtraExtraLarge size, and a text colour that follows the
            /// ColorSecondaryStroke resource.
            /// </summary>
            private cLabel CreateHeaderLabel()
            {
                var label = new cLabel();
                label.SetDynamicResource(Label.TextColorProperty, "ColorSecondaryStroke");
                label.FontSize = Constants.FontSize.ExtraExtraLarge;
                label.SetDynamicResource(Label.FontFamilyProperty, "FontFamilyLabelBold");
                label.FontAttributes = FontAttributes.Bold;
                return label;
            }

            /// <summary>
            /// The grid's context is Event, so the Type binding and its children's bindings resolve
            /// against the event. eventType becomes the converter parameter that decides whether
            /// this grid shows.
            /// </summary>
            private Grid CreateDetailsGrid(string eventType)
            {
                var grid = new Grid { RowSpacing = 0d };
                grid.SetBinding(BindableObject.BindingContextProperty, "Event");
                grid.SetBinding(VisualElement.IsVisibleProperty, new Binding("Type", converter: Converter("StringCompareToBoolConverter"), converterParameter: eventType));
                return grid;
            }

            /// <summary>
            /// Used once in each details grid, so the event type text appears in whichever grid is
            /// visible.
            /// </summary>
            private cLabel CreateEventTypeLabel()
            {
                var label = new cLabel();
                label.SetBinding(Label.TextProperty, new Binding("Type", converter: Converter("EventTypeToStringConverter")));
                return label;
            }

            /// <summary>
            /// The cast fails with an exception if the resource under key is not an
            /// IValueConverter.
            /// </summary>
            private IValueConverter Converter(string key)
            {
                return (IValueConverter)FindResource(key);
            }

            /// <summary>
            /// Page resources win over application resources with the same key. A key found in
            /// neither dictionary makes the application indexer throw, so every converter key used
            /// above must exist in one of them.
            /// </summary>
            private object FindResource(string key)
            {
                if (root.Resources != null && root.Resources.TryGetValue(key, out var value))
                    return value;

                return Application.Current.Resources[key];
            }

            /// <summary>
            /// A fresh scope per cell keeps each name unique within it. StyleId is filled in only
            /// when empty, so a StyleId that is already set is kept.
            /// </summary>
            private static void RegisterName(INameScope nameScope, string name, Element element)
            {
                nameScope.RegisterName(name, element);
                if (element.StyleId == null)
                    element.StyleId = name;
            }
        }
	}
}
