/*
 * Builds in code the visual tree for one crying entry in the daily journal: a journal item view
 * whose content is a grid of labels bound to the entry's Activity. LoadDataTemplate creates every
 * control, registers the named ones in a name scope on the item, then lays each one out in the
 * grid and wires its bindings, using styles, converters and the control template returned by
 * FindResource. FindResource searches the elements it is given, nearest first, then parentValues,
 * then the application resources, and throws if no candidate holds the key. TryGetResource does
 * the lookup for a single candidate.
 */
using System.Collections.Generic;
using FenraVel.Common.Services;
using FenraVel.Resx.DailyActivity.Crying;
using FenraVel.Resx.Shared;
using DalbeTro.Common.CustomControls;
using DalbeTro.Common.CustomControls.Base;
using DalbeTro.Pages.MainPage.Parts;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace DalbeTro.Pages.MainPage
{
    public partial class DailyJournalPanel : Grid
    {
        private sealed partial class CryingItemTemplate
        {
            /// <summary>
            /// Each call builds a new, separate item tree and returns its root journal item view as
            /// an object.
            /// </summary>
            internal object LoadDataTemplate()
            {
                var journalItem = new JournalItemView();
                var detailsPanel = new Grid();
                var time = new cLabel();
                var intensity = new cLabel();
                var sessionLengthLabel = new FieldHeaderLabel();
                var sessionLength = new cLabel();
                var potentialReasonsLabel = new FieldHeaderLabel();
                var potentialReasonsValue = new cLabel();
                var soothingTechniquesLabel = new FieldHeaderLabel();
                var soothingTechniquesUsedValue = new cLabel();
                var notesLabel = new FieldHeaderLabel();
                var comments = new cLabel();

                // The scope is attached to the item's root, so the registered names resolve within
                // this item only, and every item built has its own scope.
                var nameScope = new NameScope();
                NameScope.SetNameScope(journalItem, nameScope);
                RegisterName(nameScope, "DetailsPanel", detailsPanel);
                RegisterName(nameScope, "Time", time);
                RegisterName(nameScope, "Intensity", intensity);
                RegisterName(nameScope, "SessionLengthLabel", sessionLengthLabel);
                RegisterName(nameScope, "SessionLength", sessionLength);
                RegisterName(nameScope, "PotentialReasonsValue", potentialReasonsValue);
                RegisterName(nameScope, "SoothingTechniquesUsedValue", soothingTechniquesUsedValue);
                RegisterName(nameScope, "Comments", comments);

                // Only journalItem is passed as scope, so the control template comes from its
                // resources, then parentValues, then the application.
                journalItem.ControlTemplate = (ControlTemplate)FindResource("JournalItemTemplate", journalItem);
                // The crying icon is resolved at once by calling the markup extension directly,
                // with no service provider.
                journalItem.BP_IconSource = (ImageSource)((IMarkupExtension)new ImageResourceExtension
                {
                    Source = GlobalConstants.IconPaths.DailyActivities.Crying
                }).ProvideValue(null);
                // The path "." hands the item's whole binding context to BP_Activity, not a
                // property of it.
                journalItem.SetBinding(JournalItemView.BP_ActivityProperty, new Binding("."));

                // From here on, every child binding is resolved against the context's Activity
                // property, not against the journal entry itself.
                detailsPanel.SetBinding(BindableObject.BindingContextProperty, new Binding("Activity"));
                detailsPanel.Padding = (Thickness)FindResource("DetailsPanelPadding", detailsPanel, journalItem);
                detailsPanel.RowSpacing = 0d;
                detailsPanel.RowDefinitions = new RowDefinitionCollection
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto }
                };
                // Star widths split the free space 1:2, so a 300-unit wide panel gives 100 units
                // to column 0 and 200 to column 1.
                detailsPanel.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1d, GridUnitType.Star) });
                detailsPanel.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2d, GridUnitType.Star) });

                // Time sits in row 0 across both columns, while intensity occupies column 1 over
                // rows 0 and 1, so the two overlap on the right.
                Grid.SetColumnSpan(time, 2);
                time.SetBinding(Label.TextProperty, new Binding("OccurredDate",
                    converter: (IValueConverter)FindResource("DateTimeToTimeConverter", time, detailsPanel, journalItem)));
                time.Style = (Style)FindResource("TimeLabelStyle", time, detailsPanel, journalItem);
                detailsPanel.Children.Add(time);

                Grid.SetColumn(intensity, 1);
                Grid.SetRowSpan(intensity, 2);
                intensity.SetBinding(Label.TextProperty, new Binding("Intensity",
                    converter: (IValueConverter)FindResource("CryingIntensityEnumToIconStringConverter", intensity, detailsPanel, journalItem)));
                intensity.Style = (Style)FindResource("BabyMoodAndCryingIntensityLabelStyle", intensity, detailsPanel, journalItem);
                // Visibility is driven by the same Intensity value as the text, but through a
                // separate converter.
                intensity.SetBinding(VisualElement.IsVisibleProperty, new Binding("Intensity",
                    converter: (IValueConverter)FindResource("EnumDefinedToBoolConverter", intensity, detailsPanel, journalItem)));
                detailsPanel.Children.Add(intensity);

                // Row 1 holds the session length header on the left and the potential reasons
                // header on the right; row 2 holds their values.
                Grid.SetRow(sessionLengthLabel, 1);
                sessionLengthLabel.Margin = new Thickness(0d, 4d, 0d, 0d);
                sessionLengthLabel.Text = Locale_Shared.History_SessionLength;
                detailsPanel.Children.Add(sessionLengthLabel);

                Grid.SetRow(sessionLength, 2);
                sessionLength.SetBinding(Label.TextProperty, new Binding("SessionLengthInSeconds",
                    converter: (IValueConverter)FindResource("SecondsToFormattedStringConverter", sessionLength, detailsPanel, journalItem)));
                detailsPanel.Children.Add(sessionLength);

                Grid.SetColumn(potentialReasonsLabel, 1);
                Grid.SetRow(potentialReasonsLabel, 1);
                potentialReasonsLabel.Margin = new Thickness(0d, 4d, 0d, 0d);
                potentialReasonsLabel.Text = Locale_Crying.PotentialReason_Label;
                // The header copies its value label's IsVisible, so header and value show or hide
                // together and the visibility rule lives only on the value.
                potentialReasonsLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsVisible", source: potentialReasonsValue));
                detailsPanel.Children.Add(potentialReasonsLabel);

                Grid.SetColumn(potentialReasonsValue, 1);
                Grid.SetRow(potentialReasonsValue, 2);
                potentialReasonsValue.SetBinding(Label.TextProperty, new Binding("PotentialReasons",
                    converter: (IValueConverter)FindResource("ListToCommaSeperatedStringConverter", potentialReasonsValue, detailsPanel, journalItem)));
                // Visibility is computed from the list's Count rather than from the list, so it
                // follows the number of reasons.
                potentialReasonsValue.SetBinding(VisualElement.IsVisibleProperty, new Binding("PotentialReasons.Count",
                    converter: (IValueConverter)FindResource("NumberZeroToBoolConverter", potentialReasonsValue, detailsPanel, journalItem)));
                detailsPanel.Children.Add(potentialReasonsValue);

                Grid.SetColumnSpan(soothingTechniquesLabel, 2);
                Grid.SetRow(soothingTechniquesLabel, 3);
                // The top margin is 9 here against 4 on the row 1 headers, which separates this
                // row from the pair above it.
                soothingTechniquesLabel.Margin = new Thickness(0d, 9d, 0d, 0d);
                soothingTechniquesLabel.Text = Locale_Crying.SoothingTechnique_Label;
                soothingTechniquesLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsVisible", source: soothingTechniquesUsedValue));
                detailsPanel.Children.Add(soothingTechniquesLabel);

                // The soothing techniques value reuses the list and count converters of the
                // reasons value, spanning both columns in row 4.
                Grid.SetColumnSpan(soothingTechniquesUsedValue, 2);
                Grid.SetRow(soothingTechniquesUsedValue, 4);
                soothingTechniquesUsedValue.SetBinding(Label.TextProperty, new Binding("SoothingTechniquesUsed",
                    converter: (IValueConverter)FindResource("ListToCommaSeperatedStringConverter", soothingTechniquesUsedValue, detailsPanel, journalItem)));
                soothingTechniquesUsedValue.SetBinding(VisualElement.IsVisibleProperty, new Binding("SoothingTechniquesUsed.Count",
                    converter: (IValueConverter)FindResource("NumberZeroToBoolConverter", soothingTechniquesUsedValue, detailsPanel, journalItem)));
                detailsPanel.Children.Add(soothingTechniquesUsedValue);

                // Unlike the other headers, this one gets only a style and a row; no text or
                // visibility binding is set here.
                notesLabel.Style = (Style)FindResource("NotesFieldHeaderLabelStyle", notesLabel, detailsPanel, journalItem);
                Grid.SetRow(notesLabel, 5);
                detailsPanel.Children.Add(notesLabel);

                Grid.SetRow(comments, 6);
                Grid.SetColumnSpan(comments, 2);
                // The comment text is bound directly, with no converter, and its visibility comes
                // from a second binding on the same Comment path.
                comments.SetBinding(Label.TextProperty, new Binding("Comment"));
                comments.Style = (Style)FindResource("CommentLabelStyle", comments, detailsPanel, journalItem);
                comments.SetBinding(VisualElement.IsVisibleProperty, new Binding("Comment",
                    converter: (IValueConverter)FindResource("StringEmptyToBoolConverter", comments, detailsPanel, journalItem)));
                detailsPanel.Children.Add(comments);

                // The panel becomes the item's content only after all its children have been
                // added.
                journalItem.Content = detailsPanel;
                return journalItem;
            }

            /// <summary>
            /// Registers the element in the item's scope and, when no StyleId is set yet, also uses
            /// the name as its StyleId; an existing StyleId is kept.
            /// </summary>
            private static void RegisterName(INameScope nameScope, string name, Element element)
            {
                nameScope.RegisterName(name, element);
                if (element.StyleId == null)
                {
                    element.StyleId = name;
                }
            }

            /// <summary>
            /// Candidates are tried in the order passed, so FindResource("TimeLabelStyle", time,
            /// detailsPanel, journalItem) checks time first, and a key defined on both detailsPanel
            /// and journalItem returns the detailsPanel value.
            /// </summary>
            private object FindResource(string key, params object[] scope)
            {
                foreach (var candidate in scope)
                {
                    if (TryGetResource(candidate, key, out var value))
                        return value;
                }

                // Only after every given element misses are the entries of parentValues searched,
                // again in order.
                foreach (var candidate in parentValues)
                {
                    if (TryGetResource(candidate, key, out var value))
                        return value;
                }

                // If Application.Current is null, the type tests in TryGetResource fail and this
                // step simply misses.
                if (TryGetResource(Application.Current, key, out var applicationValue))
                    return applicationValue;

                // A key found nowhere stops template construction with an exception instead of
                // leaving the property unset.
                throw new KeyNotFoundException($"StaticResource not found for key {key}");
            }

            /// <summary>
            /// An element's or the application's resources are searched; any other candidate is
            /// skipped.
            /// </summary>
            private static bool TryGetResource(object candidate, string key, out object value)
            {
                // Value is cleared first so the out parameter is assigned even when the candidate
                // is neither an element nor the application.
                value = null;
                // The two tests short-circuit, so the application branch is only tried when the
                // candidate is not a visual element or its resources lack the key.
                return candidate is VisualElement provider && provider.Resources.TryGetValue(key, out value)
                    || candidate is Application application && application.Resources.TryGetValue(key, out value);
            }
        }
    }
}
