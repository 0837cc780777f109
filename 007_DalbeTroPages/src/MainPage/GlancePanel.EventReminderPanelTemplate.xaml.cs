/*
 * Builds, in code, the visual tree for one event reminder item on the glance panel: a root grid
 * with two auto-sized rows holding an extended-details panel in row 0 and, in row 1, an
 * upcoming-occurrence panel and a resuming-after panel. Nearly every value comes from
 * TemplateBinding paths under BP_GlanceItem, so the tree reads its data from the templated parent
 * and not from a BindingContext of its own. Styles and converters are found through
 * FindStaticResource, which searches the parentValues elements first and then the application
 * resources. After the tree is built, each named child is registered by its StyleId in a name
 * scope attached to the root.
 */
using FenraVel.Common.Services;
using FenraVel.Resx.Main;
using DalbeTro.Common.CustomControls;
using DalbeTro.Common.CustomControls.Base;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace DalbeTro.Pages.MainPage {
    public partial class GlancePanel : Grid {
        private sealed partial class EventReminderPanelTemplate {
            /// <summary>
            /// Each call creates a new set of controls, so every item that uses the template gets
            /// its own tree, bindings and name scope.
            /// </summary>
            internal object LoadDataTemplate() {
                var root = new Grid {
                    RowSpacing = 0,
                    RowDefinitions = {
                        new RowDefinition { Height = GridLength.Auto },
                        new RowDefinition { Height = GridLength.Auto }
                    }
                };

                // Extended details
                var extendedDetailsPanel = new Grid {
                    RowSpacing = 0,
                    RowDefinitions = {
                        new RowDefinition { Height = GridLength.Auto },
                        new RowDefinition { Height = GridLength.Auto }
                    }
                };
                // The whole block, both the header and the value, is shown or hidden by this one
                // flag.
                extendedDetailsPanel.SetBinding(VisualElement.IsVisibleProperty, new TemplateBinding("BP_GlanceItem.ShowEventExtendedDetailsLabel"));

                var extendedDetailsLabel = new FieldHeaderLabel { StyleId = "ExtendedDetailsLabel" };
                extendedDetailsLabel.SetBinding(Xamarin.Forms.Label.TextProperty, new TemplateBinding("BP_GlanceItem.EventExtendedDetailsLabel"));
                // The same HighlightEventDetailHeader value drives both the accent colour and
                // bold, so a highlighted header gets both changes together; the other headers in
                // the upcoming panel repeat this pair.
                extendedDetailsLabel.SetBinding(FieldHeaderLabel.BP_UseAccentColorProperty, new TemplateBinding("BP_GlanceItem.HighlightEventDetailHeader"));
                extendedDetailsLabel.SetBinding(FieldHeaderLabel.BP_EnableBoldProperty, new TemplateBinding("BP_GlanceItem.HighlightEventDetailHeader"));
                extendedDetailsPanel.Children.Add(extendedDetailsLabel);

                var extendedDetails = new cLabel { StyleId = "ExtendedDetails" };
                Grid.SetRow(extendedDetails, 1);
                extendedDetails.SetBinding(Xamarin.Forms.Label.TextProperty, new TemplateBinding("BP_GlanceItem.EventExtendedDetails"));
                // If the key is found in no searched dictionary, FindStaticResource returns null
                // and this sets a null Style without throwing.
                extendedDetails.Style = (Xamarin.Forms.Style)FindStaticResource("ValueLabelStyle");
                extendedDetailsPanel.Children.Add(extendedDetails);

                root.Children.Add(extendedDetailsPanel);

                // Upcoming occurrence
                var upcomingPanel = new Grid {
                    StyleId = "UpcomingPanel",
                    RowSpacing = 0,
                    ColumnDefinitions = {
                        new ColumnDefinition(),
                        new ColumnDefinition()
                    },
                    RowDefinitions = {
                        new RowDefinition { Height = GridLength.Auto },
                        new RowDefinition { Height = GridLength.Auto }
                    }
                };
                // Both this panel and resumingAfterPanel sit in row 1 of the root and overlap in
                // the same cell; their own visibility bindings decide what shows there.
                Grid.SetRow(upcomingPanel, 1);
                upcomingPanel.SetBinding(VisualElement.IsVisibleProperty, new TemplateBinding("BP_GlanceItem.HasNextOccurrence"));

                // The header text is a fixed localized string and not a binding, so it changes
                // only with the resource lookup.
                var nextOccurrenceLabel = new FieldHeaderLabel { StyleId = "NextOccurrenceLabel", Text = Locale_Glance.NextAt_Label };
                nextOccurrenceLabel.SetBinding(FieldHeaderLabel.BP_UseAccentColorProperty, new TemplateBinding("BP_GlanceItem.HighlightEventDetailHeader"));
                nextOccurrenceLabel.SetBinding(FieldHeaderLabel.BP_EnableBoldProperty, new TemplateBinding("BP_GlanceItem.HighlightEventDetailHeader"));
                upcomingPanel.Children.Add(nextOccurrenceLabel);

                var nextOccurrence = new cLabel { StyleId = "NextOccurrence" };
                Grid.SetRow(nextOccurrence, 1);
                // The DateTimeToTimeConverter resource turns NextOccurrence into the displayed
                // text before it reaches the label.
                nextOccurrence.SetBinding(Xamarin.Forms.Label.TextProperty, new TemplateBinding("BP_GlanceItem.NextOccurrence", converter: (IValueConverter)FindStaticResource("DateTimeToTimeConverter")));
                nextOccurrence.Style = (Xamarin.Forms.Style)FindStaticResource("ValueLabelStyle");
                upcomingPanel.Children.Add(nextOccurrence);

                var timeUntilLabel = new FieldHeaderLabel { StyleId = "TimeUntilLabel", Text = Locale_Glance.TimeUntil_Label };
                Grid.SetColumn(timeUntilLabel, 1);
                // This label and timeOverdueLabel share row 0, column 1. timeOverdueLabel shows
                // when IsNextEventOverdue is true, and this one reads the same flag through the
                // InverseBooleanConverter resource, so the two headers take turns in that cell.
                timeUntilLabel.SetBinding(VisualElement.IsVisibleProperty, new TemplateBinding("BP_GlanceItem.IsNextEventOverdue", converter: (IValueConverter)FindStaticResource("InverseBooleanConverter")));
                timeUntilLabel.SetBinding(FieldHeaderLabel.BP_UseAccentColorProperty, new TemplateBinding("BP_GlanceItem.HighlightEventDetailHeader"));
                timeUntilLabel.SetBinding(FieldHeaderLabel.BP_EnableBoldProperty, new TemplateBinding("BP_GlanceItem.HighlightEventDetailHeader"));
                upcomingPanel.Children.Add(timeUntilLabel);

                var timeOverdueLabel = new FieldHeaderLabel { StyleId = "TimeOverdueLabel", Text = Locale_Glance.TimeOverdue_Label };
                Grid.SetColumn(timeOverdueLabel, 1);
                timeOverdueLabel.SetBinding(VisualElement.IsVisibleProperty, new TemplateBinding("BP_GlanceItem.IsNextEventOverdue"));
                timeOverdueLabel.SetBinding(FieldHeaderLabel.BP_UseAccentColorProperty, new TemplateBinding("BP_GlanceItem.HighlightEventDetailHeader"));
                timeOverdueLabel.SetBinding(FieldHeaderLabel.BP_EnableBoldProperty, new TemplateBinding("BP_GlanceItem.HighlightEventDetailHeader"));
                upcomingPanel.Children.Add(timeOverdueLabel);

                var timeUntil = new cLabel { StyleId = "TimeUntil" };
                Grid.SetColumn(timeUntil, 1);
                Grid.SetRow(timeUntil, 1);
                timeUntil.SetBinding(Xamarin.Forms.Label.TextProperty, new TemplateBinding("BP_GlanceItem.TimeUntilNextOccurrenceFormatted"));
                timeUntil.Style = (Xamarin.Forms.Style)FindStaticResource("ValueLabelStyle");
                upcomingPanel.Children.Add(timeUntil);

                // The icon starts hidden. Only the triggers below make it visible and give it a
                // source, because no Source is set here.
                var reminderInactiveIcon = new IconView {
                    StyleId = "EventReminderDisabledOrInactive",
                    Margin = new Thickness(0, 0, 0, 4),
                    WidthRequest = 30,
                    HeightRequest = 30,
                    HorizontalOptions = LayoutOptions.End,
                    VerticalOptions = LayoutOptions.End,
                    IsVisible = false
                };
                // It spans both rows of column 1 and aligns to the bottom-end, so it overlaps the
                // time header and value in that column. The bottom margin of 4 lifts it slightly
                // off the panel's lower edge.
                Grid.SetRowSpan(reminderInactiveIcon, 2);
                Grid.SetColumn(reminderInactiveIcon, 1);
                reminderInactiveIcon.SetDynamicResource(IconView.ForegroundProperty, "ColorTertiaryLabel");

                // When IsEventReminderActive matches "False", this trigger shows the icon with the
                // inactive-reminder image. When the condition stops holding, the icon goes back to
                // its hidden default.
                var reminderInactiveTrigger = new DataTrigger(typeof(IconView)) {
                    Binding = new TemplateBinding("BP_GlanceItem.IsEventReminderActive"),
                    Value = "False"
                };
                reminderInactiveTrigger.Setters.Add(new Setter { Property = VisualElement.IsVisibleProperty, Value = true });
                reminderInactiveTrigger.Setters.Add(new Setter { Property = IconView.SourceProperty, Value = GlobalConstants.IconPaths.Settings.EventReminderInactive });
                reminderInactiveIcon.Triggers.Add(reminderInactiveTrigger);

                // This trigger reads AreReminderNotificationDevicePermissionsEnabled from the
                // Locator resource and not from the item, so every item built from this template
                // follows the same source. Its setters match the first trigger, so the icon shows
                // when either condition holds.
                var permissionsDisabledTrigger = new DataTrigger(typeof(IconView)) {
                    Binding = new Binding("AreReminderNotificationDevicePermissionsEnabled", BindingMode.OneWay, source: FindStaticResource("Locator")),
                    Value = "False"
                };
                permissionsDisabledTrigger.Setters.Add(new Setter { Property = VisualElement.IsVisibleProperty, Value = true });
                permissionsDisabledTrigger.Setters.Add(new Setter { Property = IconView.SourceProperty, Value = GlobalConstants.IconPaths.Settings.EventReminderInactive });
                reminderInactiveIcon.Triggers.Add(permissionsDisabledTrigger);

                upcomingPanel.Children.Add(reminderInactiveIcon);

                root.Children.Add(upcomingPanel);

                // Resuming after a paused period
                var resumingAfterPanel = new Grid {
                    StyleId = "ResumingAfterPanel",
                    RowSpacing = 0,
                    RowDefinitions = {
                        new RowDefinition { Height = GridLength.Auto },
                        new RowDefinition { Height = GridLength.Auto }
                    }
                };
                Grid.SetRow(resumingAfterPanel, 1);
                // HasFutureActivePeriod controls this panel, which shares root row 1 with
                // upcomingPanel.
                resumingAfterPanel.SetBinding(VisualElement.IsVisibleProperty, new TemplateBinding("BP_GlanceItem.HasFutureActivePeriod"));

                // Unlike the other headers, this one has no accent or bold bindings and always
                // keeps its default look.
                var resumingAfterLabel = new FieldHeaderLabel { StyleId = "ResumingAfterLabel", Text = Locale_Glance.ResumingAfter_Label };
                resumingAfterPanel.Children.Add(resumingAfterLabel);

                var startOfNextActivePeriodAt = new cLabel { StyleId = "StartOfNextActivePeriodAt" };
                Grid.SetRow(startOfNextActivePeriodAt, 1);
                startOfNextActivePeriodAt.SetBinding(Xamarin.Forms.Label.TextProperty, new TemplateBinding("BP_GlanceItem.StartOfNextActivePeriodAtFormatted"));
                startOfNextActivePeriodAt.Style = (Xamarin.Forms.Style)FindStaticResource("ValueLabelStyle");
                resumingAfterPanel.Children.Add(startOfNextActivePeriodAt);

                root.Children.Add(resumingAfterPanel);

                // The new scope belongs to this root alone, so equal StyleIds in different item
                // trees do not clash, and name lookups inside one tree find its own controls.
                INameScope nameScope = new NameScope();
                NameScope.SetNameScope(root, nameScope);
                // The root and extendedDetailsPanel are left out of this list, so they cannot be
                // found by name. The StyleIds in the list must be distinct within the scope.
                foreach (var named in new Element[] {
                    extendedDetailsLabel, extendedDetails, upcomingPanel, nextOccurrenceLabel, nextOccurrence,
                    timeUntilLabel, timeOverdueLabel, timeUntil, reminderInactiveIcon,
                    resumingAfterPanel, resumingAfterLabel, startOfNextActivePeriodAt
                }) {
                    // The StyleId set in each initializer doubles as the registered name, so
                    // renaming a StyleId also changes the name used to look that element up.
                    nameScope.RegisterName(named.StyleId, named);
                }

                return root;
            }

            /// <summary>
            /// The first match wins. Each element in parentValues is checked in order, and only
            /// VisualElements with a non-null Resources dictionary are searched. For example, if
            /// "ValueLabelStyle" is in a parent's Resources and also in the app's, the parent's
            /// entry is returned.
            /// </summary>
            private object FindStaticResource(string key) {
                if (parentValues != null) {
                    foreach (var parent in parentValues) {
                        if (parent is VisualElement element && element.Resources != null && element.Resources.TryGetValue(key, out var value)) {
                            return value;
                        }
                    }
                }

                // Application.Current can be null, for example when no application is running, and
                // the null-conditional then skips the application lookup.
                var appResources = Application.Current?.Resources;
                if (appResources != null && appResources.TryGetValue(key, out var appValue)) {
                    return appValue;
                }

                // A key found nowhere gives null. The callers cast the result directly, so a
                // missing resource leaves a null style or converter and does not raise an
                // exception.
                return null;
            }
        }
    }
}
