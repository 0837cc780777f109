/*
 * Builds, in code, a data template that shows either a last-occurrence summary or an
 * active-session summary for a glance item. The choice between them follows the item's
 * IsInProcessSessionActive flag. LoadDataTemplate creates a root grid with its own name scope and
 * registers each named child. It then lays out two 2x2 grids of header and value labels whose
 * values come from template bindings to BP_ properties. Converters and styles are fetched through
 * FindResource, which searches parentValues and then the application resources.
 */
using System.Collections.Generic;
using FenraVel.Resx.Main;
using DalbeTro.Common.CustomControls;
using DalbeTro.Common.CustomControls.Base;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace DalbeTro.Pages.MainPage {
    
    
    /// <summary>
    /// GlancePanel
    /// </summary>
    public partial class GlancePanel : Grid {
        
        private sealed partial class LastOccurredPanelTemplate {

            /// <summary>
            /// Each call builds a new element tree and a new name scope, so template instances
            /// never share elements.
            /// </summary>
            internal object LoadDataTemplate() {
                var root = new Grid();
                var nameScope = new NameScope();
                // Names registered below live in this per-instance scope, so the same names in
                // several instances do not collide.
                NameScope.SetNameScope(root, nameScope);

                var lastOccurredPanel = new Grid();
                var lastOccurredLabel = new FieldHeaderLabel();
                var lastOccurred = new cLabel();
                var timeSinceLabel = new FieldHeaderLabel();
                var timeSince = new cLabel();
                var activeSessionPanel = new Grid();
                var sessionStatusLabel = new FieldHeaderLabel();
                var sessionActive = new cLabel();
                var startedAtLabel = new FieldHeaderLabel();
                var startedAt = new cLabel();

                RegisterName(nameScope, "LastOccurredPanel", lastOccurredPanel);
                RegisterName(nameScope, "LastOccurredLabel", lastOccurredLabel);
                RegisterName(nameScope, "LastOccurred", lastOccurred);
                RegisterName(nameScope, "TimeSinceLabel", timeSinceLabel);
                RegisterName(nameScope, "TimeSince", timeSince);
                RegisterName(nameScope, "ActiveSessionPanel", activeSessionPanel);
                RegisterName(nameScope, "SessionStatusLabel", sessionStatusLabel);
                RegisterName(nameScope, "SessionActive", sessionActive);
                RegisterName(nameScope, "StartedAtLabel", startedAtLabel);
                RegisterName(nameScope, "StartedAt", startedAt);

                lastOccurredPanel.RowSpacing = 0d;
                // The inverse converter makes this panel visible only while no session is active.
                // The active-session panel below binds the same flag without a converter, so the
                // two panels show for opposite values of the flag.
                lastOccurredPanel.SetBinding(VisualElement.IsVisibleProperty,
                    new TemplateBinding("BP_GlanceItem.IsInProcessSessionActive",
                        converter: (IValueConverter)FindResource("InverseBooleanConverter")));
                // There are two auto-height rows and two equal columns. Row 0 holds the headers
                // and row 1 the values. Column 0 is the last occurrence and column 1 is the time
                // since.
                lastOccurredPanel.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                lastOccurredPanel.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                lastOccurredPanel.ColumnDefinitions.Add(new ColumnDefinition());
                lastOccurredPanel.ColumnDefinitions.Add(new ColumnDefinition());

                // No row or column is set, so this header sits in cell 0,0.
                lastOccurredLabel.SetBinding(Label.TextProperty, new TemplateBinding("BP_LastOccurredOnLabel"));
                lastOccurredPanel.Children.Add(lastOccurredLabel);

                Grid.SetRow(lastOccurred, 1);
                lastOccurred.SetBinding(Label.TextProperty,
                    new TemplateBinding("BP_GlanceItem.LastOccurredOn",
                        converter: (IValueConverter)FindResource("DateTimeToTimeConverter")));
                lastOccurred.Style = (Style)FindResource("ValueLabelStyle");
                lastOccurredPanel.Children.Add(lastOccurred);

                // This is the default header text. The trigger below swaps in the ended-at wording
                // while UseEndedAtForTimeSince matches "True", and the default text returns when
                // it stops matching.
                timeSinceLabel.Text = Locale_Glance.TimeSince_Label;
                Grid.SetColumn(timeSinceLabel, 1);
                var useEndedAtTrigger = new DataTrigger(typeof(FieldHeaderLabel)) {
                    Binding = new TemplateBinding("BP_GlanceItem.UseEndedAtForTimeSince"),
                    Value = "True"
                };
                useEndedAtTrigger.Setters.Add(new Setter {
                    Property = Label.TextProperty,
                    Value = Locale_Glance.TimeSince_EndedAt_Label
                });
                timeSinceLabel.Triggers.Add(useEndedAtTrigger);
                lastOccurredPanel.Children.Add(timeSinceLabel);

                Grid.SetColumn(timeSince, 1);
                Grid.SetRow(timeSince, 1);
                timeSince.SetBinding(Label.TextProperty, new TemplateBinding("BP_GlanceItem.TimeSinceLastOccurredFormatted"));
                timeSince.Style = (Style)FindResource("ValueLabelStyle");
                lastOccurredPanel.Children.Add(timeSince);

                // Both panels occupy the root's single cell and overlap there. Only the visibility
                // bindings keep one of them hidden.
                root.Children.Add(lastOccurredPanel);

                activeSessionPanel.RowSpacing = 0d;
                activeSessionPanel.SetBinding(VisualElement.IsVisibleProperty,
                    new TemplateBinding("BP_GlanceItem.IsInProcessSessionActive"));
                activeSessionPanel.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                activeSessionPanel.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                activeSessionPanel.ColumnDefinitions.Add(new ColumnDefinition());
                activeSessionPanel.ColumnDefinitions.Add(new ColumnDefinition());

                sessionStatusLabel.Text = Locale_Glance.SessionStatus_Label;
                activeSessionPanel.Children.Add(sessionStatusLabel);

                Grid.SetRow(sessionActive, 1);
                // The status value is fixed text rather than bound, because the panel is only
                // visible while a session is active.
                sessionActive.Text = Locale_Glance.SessionActive_Label;
                sessionActive.Style = (Style)FindResource("ValueLabelStyle");
                activeSessionPanel.Children.Add(sessionActive);

                Grid.SetColumn(startedAtLabel, 1);
                startedAtLabel.Text = Locale_Glance.StartedAt_Label;
                activeSessionPanel.Children.Add(startedAtLabel);

                Grid.SetRow(startedAt, 1);
                Grid.SetColumn(startedAt, 1);
                startedAt.SetBinding(Label.TextProperty,
                    new TemplateBinding("BP_GlanceItem.ActiveSessionStartedAt",
                        converter: (IValueConverter)FindResource("DateTimeToTimeConverter")));
                startedAt.Style = (Style)FindResource("ValueLabelStyle");
                activeSessionPanel.Children.Add(startedAt);

                root.Children.Add(activeSessionPanel);

                return root;
            }

            /// <summary>
            /// Registers the element under the name and copies that name into StyleId only when
            /// StyleId is null, so an existing StyleId is kept.
            /// </summary>
            private static void RegisterName(INameScope nameScope, string name, Element element) {
                nameScope.RegisterName(name, element);
                if (element.StyleId == null) {
                    element.StyleId = name;
                }
            }

            /// <summary>
            /// Entries in parentValues are checked in order, and the first VisualElement whose
            /// Resources contain the key wins. Entries that are not VisualElements are skipped. For
            /// example, if "ValueLabelStyle" is defined on a parent and also on the application,
            /// the parent's value is returned. If parentValues is null, the search goes straight to
            /// the application.
            /// </summary>
            private object FindResource(string key) {
                if (parentValues != null) {
                    foreach (object parent in parentValues) {
                        if (parent is VisualElement element && element.Resources.TryGetValue(key, out object value)) {
                            return value;
                        }
                    }
                }
                // The application is searched only after every parent has missed.
                if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out object appValue)) {
                    return appValue;
                }
                // A miss throws and aborts LoadDataTemplate, so every converter and style key used
                // above must resolve somewhere.
                throw new KeyNotFoundException("StaticResource not found for key " + key);
            }
        }
    }
}
