/*
 * Builds, in code, the view for one nail-clipping journal entry and returns it from
 * LoadDataTemplate. The result is a JournalItemView wrapping a five-row Grid of labels. The item
 * binds its activity to its own binding context, and the grid rebinds to that context's Activity,
 * so the labels read the entry's time, mood, type, method and comment. Every style, converter and
 * template comes from FindResource. It searches the parentValues sequence and then the
 * application's resources, and throws if a key is found in neither.
 */
using System.Collections.Generic;
using FenraVel.Common.Services;
using DalbeTro.Common.CustomControls;
using DalbeTro.Common.CustomControls.Base;
using DalbeTro.Pages.MainPage.Parts;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace DalbeTro.Pages.MainPage
{
    public partial class DailyJournalPanel : global::Xamarin.Forms.Grid
    {
        private sealed partial class NailClippingItemTemplate
        {
            internal object LoadDataTemplate()
            {
                var journalItem = new JournalItemView();
                var detailsPanel = new Grid();
                var timeLabel = new cLabel();
                var moodLabel = new cLabel();
                var typeLabel = new cLabel();
                var methodLabel = new cLabel();
                var notesHeader = new FieldHeaderLabel();
                var comments = new cLabel();

                // The name scope is attached to the root item, so DetailsPanel and Comments can be
                // looked up by name from it. Each StyleId is filled in only when it is still null,
                // so an existing value is kept.
                var nameScope = new NameScope();
                NameScope.SetNameScope(journalItem, nameScope);
                ((INameScope)nameScope).RegisterName("DetailsPanel", detailsPanel);
                if (detailsPanel.StyleId == null)
                {
                    detailsPanel.StyleId = "DetailsPanel";
                }
                ((INameScope)nameScope).RegisterName("Comments", comments);
                if (comments.StyleId == null)
                {
                    comments.StyleId = "Comments";
                }

                // The control template, padding, styles and converters are all resolved through
                // FindResource. Any key that is defined nowhere throws KeyNotFoundException, and
                // the template then fails to load.
                journalItem.ControlTemplate = (ControlTemplate)FindResource("JournalItemTemplate");
                journalItem.BP_IconSource = (ImageSource)((IMarkupExtension)new ImageResourceExtension
                {
                    Source = GlobalConstants.IconPaths.BabyCare.NailClipping,
                }).ProvideValue(null);
                // The "." path binds the item's activity to its whole binding context.
                journalItem.SetBinding(JournalItemView.BP_ActivityProperty, new Binding("."));

                // From here on, paths such as OccurredDate and Comment resolve against the
                // Activity object, not the list item. A "." path hands the whole Activity to its
                // converter.
                detailsPanel.SetBinding(BindableObject.BindingContextProperty, new Binding("Activity"));
                detailsPanel.Padding = (Thickness)FindResource("DetailsPanelPadding");
                // Zero spacing keeps Auto rows tight, so a row whose label is hidden adds no
                // spacing gap.
                detailsPanel.RowSpacing = 0d;
                detailsPanel.RowDefinitions = new RowDefinitionCollection
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                };

                timeLabel.SetBinding(Label.TextProperty, new Binding("OccurredDate", converter: (IValueConverter)FindResource("DateTimeToTimeConverter")));
                timeLabel.Style = (Style)FindResource("TimeLabelStyle");
                detailsPanel.Children.Add(timeLabel);

                // With no column set, the mood label shares the single column and spans rows 0 and
                // 1 beside the time and type labels. Its visibility comes from
                // EnumDefinedToBoolConverter applied to BabyMood.
                Grid.SetRowSpan(moodLabel, 2);
                moodLabel.SetBinding(Label.TextProperty, new Binding("BabyMood", converter: (IValueConverter)FindResource("BabyMoodEnumToIconStringConverter")));
                moodLabel.Style = (Style)FindResource("BabyMoodAndCryingIntensityLabelStyle");
                moodLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("BabyMood", converter: (IValueConverter)FindResource("EnumDefinedToBoolConverter")));
                detailsPanel.Children.Add(moodLabel);

                Grid.SetRow(typeLabel, 1);
                typeLabel.Margin = new Thickness(0d, 3d, 0d, 0d);
                // The converter receives the entire Activity rather than one property.
                typeLabel.SetBinding(Label.TextProperty, new Binding(".", converter: (IValueConverter)FindResource("NailClippingTypeToStringConverter")));
                typeLabel.Style = (Style)FindResource("ValueLabelStyle");
                detailsPanel.Children.Add(typeLabel);

                Grid.SetRow(methodLabel, 2);
                methodLabel.Margin = new Thickness(0d, 8d, 0d, 0d);
                methodLabel.SetBinding(Label.TextProperty, new Binding(".", converter: (IValueConverter)FindResource("NailClippingMethodToStringConverter")));
                methodLabel.Style = (Style)FindResource("SubValueLabelStyle");
                // The method row is shown only while IsMethodSelected is true.
                methodLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsMethodSelected"));
                detailsPanel.Children.Add(methodLabel);

                Grid.SetRow(notesHeader, 3);
                notesHeader.Style = (Style)FindResource("NotesFieldHeaderLabelStyle");
                detailsPanel.Children.Add(notesHeader);

                Grid.SetRow(comments, 4);
                comments.SetBinding(Label.TextProperty, new Binding("Comment"));
                comments.Style = (Style)FindResource("CommentLabelStyle");
                // The comment label's visibility is derived from the Comment text through
                // StringEmptyToBoolConverter.
                comments.SetBinding(VisualElement.IsVisibleProperty, new Binding("Comment", converter: (IValueConverter)FindResource("StringEmptyToBoolConverter")));
                detailsPanel.Children.Add(comments);

                // The grid is set as the item's Content, so the item's control template determines
                // where it appears.
                journalItem.SetValue(ContentView.ContentProperty, detailsPanel);
                return journalItem;
            }

            /// <summary>
            /// Parents are searched in the order parentValues yields them, and the first match
            /// wins. For example, a key defined both on a parent and in the application resolves to
            /// the parent's value.
            /// </summary>
            private object FindResource(string key)
            {
                object value;
                foreach (var parent in parentValues)
                {
                    var provider = parent as VisualElement;
                    // A VisualElement contributes its Resources; any other parent is tried as a
                    // ResourceDictionary. A parent that is neither gives null and is skipped.
                    var resources = provider != null ? provider.Resources : parent as ResourceDictionary;
                    if (resources != null && resources.TryGetValue(key, out value))
                    {
                        return value;
                    }
                }

                var application = Application.Current;
                if (application != null && application.Resources != null && application.Resources.TryGetValue(key, out value))
                {
                    return value;
                }

                // This is reached only when neither any parent nor Application.Current holds the
                // key. It is also reached when there is no current application.
                throw new KeyNotFoundException("StaticResource not found for key " + key);
            }
        }
    }
}
