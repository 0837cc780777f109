/*
 * Builds, in code, the view for one diaper-change journal entry. The outer JournalItemView takes
 * its control template and icon from resources and is bound to the whole item. Its content grid is
 * bound to the item's Activity and holds a stack of time, type, detail, flag and comment labels,
 * plus a mood label. FindStaticResource performs every resource lookup: it searches parentValues
 * in order, then the current Application, and throws on a missing key, so each key used here must
 * be reachable before LoadDataTemplate runs.
 */
using System.Collections.Generic;
using FenraVel.Common.Services;
using FenraVel.Resx.DailyActivity.DiaperChange;
using FenraVel.Resx.Main;
using DalbeTro.Common.CustomControls;
using DalbeTro.Common.CustomControls.Base;
using DalbeTro.Pages.MainPage.Parts;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DalbeTro.Pages.MainPage
{
    public partial class DailyJournalPanel : Grid
    {
        private sealed partial class DiaperChangeItemTemplate
        {
            internal object LoadDataTemplate()
            {
                var itemView = new JournalItemView();
                var contentGrid = new Grid();
                var detailsStack = new StackLayout();

                // A missing key throws KeyNotFoundException inside FindStaticResource, and a
                // resource of another type makes this cast throw InvalidCastException.
                itemView.ControlTemplate = (ControlTemplate)FindStaticResource("JournalItemTemplate");

                var iconExtension = new ImageResourceExtension
                {
                    Source = GlobalConstants.IconPaths.DailyActivities.DiaperChange
                };
                // ProvideValue is given a null service provider, so the icon is resolved once here
                // and is not bound.
                itemView.BP_IconSource = (ImageSource)((IMarkupExtension)iconExtension).ProvideValue(null);
                // Binding "." hands the whole item to BP_Activity, while the grid below narrows
                // its context to the item's Activity.
                itemView.SetBinding(JournalItemView.BP_ActivityProperty, new Binding("."));

                // Paths such as OccurredDate, Type and Comment in the child labels resolve against
                // Activity, not against the item itself.
                contentGrid.SetBinding(BindableObject.BindingContextProperty, new Binding("Activity"));
                detailsStack.Spacing = 0d;

                var timeLabel = new cLabel();
                timeLabel.SetBinding(Label.TextProperty, new Binding("OccurredDate", converter: (IValueConverter)FindStaticResource("DateTimeToTimeConverter")));
                timeLabel.Style = (Style)FindStaticResource("TimeLabelStyle");
                detailsStack.Children.Add(timeLabel);

                var typeLabel = new cLabel();
                typeLabel.SetBinding(Label.TextProperty, new Binding("Type", converter: (IValueConverter)FindStaticResource("DiaperChangeTypeEnumToStringConverter")));
                typeLabel.FontAttributes = FontAttributes.Bold;
                typeLabel.Margin = new Thickness(0d, 3d, 0d, 0d);
                typeLabel.SetDynamicResource(Label.FontSizeProperty, "FontSizeExtraLarge");
                detailsStack.Children.Add(typeLabel);

                var detailsHeaderLabel = new FieldHeaderLabel();
                detailsHeaderLabel.Text = Locale_DailyJournal.DiaperChange_DetailsLabel;
                // With Spacing 0, this -9 bottom margin and the amount label's 10 top margin leave
                // a net gap of 1 between the header and the amount line.
                detailsHeaderLabel.Margin = new Thickness(0d, 9d, 0d, -9d);
                detailsHeaderLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("HasDetailsRecorded"));
                detailsStack.Children.Add(detailsHeaderLabel);

                var amountLabel = new cLabel();
                amountLabel.SetBinding(Label.TextProperty, new Binding("AmountColorAndConsistency"));
                // Text and visibility both follow AmountColorAndConsistency, and the converter's
                // result for that string decides whether the line shows.
                amountLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("AmountColorAndConsistency", converter: (IValueConverter)FindStaticResource("StringEmptyToBoolConverter")));
                amountLabel.Margin = new Thickness(0d, 10d, 0d, 1d);
                amountLabel.Style = (Style)FindStaticResource("SmallerValueLabelStyle");
                detailsStack.Children.Add(amountLabel);

                var openAirAccidentLabel = new cLabel();
                openAirAccidentLabel.Text = Locale_DiaperChange.OpenAirAccident_HistoryLabel;
                // The text is a fixed localized string, and only its visibility follows the
                // boolean flag.
                openAirAccidentLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsOpenAirAccident"));
                openAirAccidentLabel.Margin = new Thickness(0d, 10d, 0d, 1d);
                openAirAccidentLabel.Style = (Style)FindStaticResource("SmallerValueLabelStyle");
                detailsStack.Children.Add(openAirAccidentLabel);

                var diaperLeakLabel = new cLabel();
                diaperLeakLabel.Text = Locale_DiaperChange.DiaperLeak_HistoryLabel;
                // This works the same way as the open-air label, but it is driven by IsDiaperLeak.
                diaperLeakLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsDiaperLeak"));
                diaperLeakLabel.Margin = new Thickness(0d, 10d, 0d, 1d);
                diaperLeakLabel.Style = (Style)FindStaticResource("SmallerValueLabelStyle");
                detailsStack.Children.Add(diaperLeakLabel);

                var notesHeaderLabel = new FieldHeaderLabel();
                // No text or binding is set here, so everything this header shows comes from
                // NotesFieldHeaderLabelStyle.
                notesHeaderLabel.Style = (Style)FindStaticResource("NotesFieldHeaderLabelStyle");
                detailsStack.Children.Add(notesHeaderLabel);

                var commentLabel = new cLabel();
                commentLabel.SetBinding(Label.TextProperty, new Binding("Comment"));
                commentLabel.Style = (Style)FindStaticResource("CommentLabelStyle");
                commentLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("Comment", converter: (IValueConverter)FindStaticResource("StringEmptyToBoolConverter")));
                detailsStack.Children.Add(commentLabel);

                // The stack and the mood label are both added without row or column values, so
                // both land in the grid's first cell.
                contentGrid.Children.Add(detailsStack);

                var babyMoodLabel = new cLabel();
                babyMoodLabel.SetBinding(Label.TextProperty, new Binding("BabyMood", converter: (IValueConverter)FindStaticResource("BabyMoodEnumToIconStringConverter")));
                babyMoodLabel.Style = (Style)FindStaticResource("BabyMoodAndCryingIntensityLabelStyle");
                // The converter turns the BabyMood value into a visibility flag for this label.
                babyMoodLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("BabyMood", converter: (IValueConverter)FindStaticResource("EnumDefinedToBoolConverter")));
                contentGrid.Children.Add(babyMoodLabel);

                itemView.Content = contentGrid;
                return itemView;
            }

            private object FindStaticResource(string key)
            {
                // The first match wins, so a key defined on an earlier entry in parentValues
                // shadows the same key further along. On each entry, the element check comes
                // before the Application check.
                foreach (var parent in parentValues)
                {
                    if (parent is VisualElement element && element.Resources.TryGetValue(key, out var elementValue))
                        return elementValue;
                    if (parent is Application application && application.Resources.TryGetValue(key, out var applicationValue))
                        return applicationValue;
                }

                // This is the fallback when no parent holds the key, and it is guarded because
                // Application.Current may be null.
                if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out var currentValue))
                    return currentValue;

                // A missing key throws instead of returning null, so a wrong key fails while the
                // template is being built.
                throw new KeyNotFoundException($"StaticResource not found for key {key}");
            }
        }
    }
}
