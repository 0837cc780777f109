/*
 * Builds, in code, the journal entry view for a playtime activity: a JournalItemView that uses a
 * shared control template and wraps a five-row, two-column details grid. The item binds to its
 * whole binding context, while the details grid rebinds to that context's Activity, so every field
 * binding inside the grid resolves against the activity. Templates, styles, converters and spacing
 * are looked up by key through FindResource, which checks this panel's resources before the
 * application's.
 */
using GalaSoft.MvvmLight.Command;

using FenraVel.Common.Services;
using FenraVel.Resx.BabyCare.Playtime;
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
        private object LoadPlaytimeJournalItem()
        {
            var detailsPanel = new Grid();
            var journalItem = new JournalItemView();

            // The scope is attached to journalItem, so name lookups made from the item, such as by
            // its control template, find detailsPanel under "DetailsPanel"; StyleId is filled in
            // only when it is unset.
            var nameScope = new NameScope();
            NameScope.SetNameScope(journalItem, nameScope);
            ((INameScope)nameScope).RegisterName("DetailsPanel", detailsPanel);
            if (detailsPanel.StyleId == null)
                detailsPanel.StyleId = "DetailsPanel";

            journalItem.ControlTemplate = FindResource<ControlTemplate>("JournalItemTemplate");
            // The extension is evaluated directly with no service provider to turn the playtime
            // icon path constant into an ImageSource.
            journalItem.BP_IconSource = (ImageSource)((IMarkupExtension)new ImageResourceExtension
            {
                Source = GlobalConstants.IconPaths.BabyCare.Playtime
            }).ProvideValue(null);
            // Path "." hands the item's entire binding context to BP_Activity, not one property of
            // it.
            journalItem.SetBinding(JournalItemView.BP_ActivityProperty, new Binding("."));

            // Every binding on the children below is relative to this Activity object, not to the
            // item's own context.
            detailsPanel.SetBinding(BindableObject.BindingContextProperty, new Binding("Activity"));
            detailsPanel.Padding = FindResource<Thickness>("DetailsPanelPadding");
            detailsPanel.RowSpacing = 0;
            detailsPanel.RowDefinitions = new RowDefinitionCollection
            {
                new RowDefinition { Height = GridLength.Auto },
                new RowDefinition { Height = GridLength.Auto },
                new RowDefinition { Height = GridLength.Auto },
                new RowDefinition { Height = GridLength.Auto },
                new RowDefinition { Height = GridLength.Auto }
            };
            // Star widths 1 and 2 split the width into thirds: the first column gets one third and
            // the second gets two.
            detailsPanel.ColumnDefinitions = new ColumnDefinitionCollection
            {
                new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) }
            };

            // Row 0 across both columns holds the entry time.
            var timeLabel = new cLabel();
            Grid.SetColumnSpan(timeLabel, 2);
            timeLabel.SetBinding(Label.TextProperty, new Binding("OccurredDate", converter: FindResource<IValueConverter>("DateTimeToTimeConverter")));
            timeLabel.Style = FindResource<Style>("TimeLabelStyle");
            detailsPanel.Children.Add(timeLabel);

            var moodLabel = new cLabel();
            Grid.SetColumn(moodLabel, 1);
            Grid.SetRowSpan(moodLabel, 2);
            moodLabel.SetBinding(Label.TextProperty, new Binding("BabyMood", converter: FindResource<IValueConverter>("BabyMoodEnumToIconStringConverter")));
            moodLabel.Style = FindResource<Style>("BabyMoodAndCryingIntensityLabelStyle");
            // The mood label's visibility comes from EnumDefinedToBoolConverter applied to
            // BabyMood, separately from its text.
            moodLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("BabyMood", converter: FindResource<IValueConverter>("EnumDefinedToBoolConverter")));
            detailsPanel.Children.Add(moodLabel);

            var sessionLengthHeader = new FieldHeaderLabel();
            Grid.SetRow(sessionLengthHeader, 1);
            sessionLengthHeader.Text = Locale_Shared.History_SessionLength;
            detailsPanel.Children.Add(sessionLengthHeader);

            var sessionLengthLabel = new cLabel();
            Grid.SetRow(sessionLengthLabel, 2);
            sessionLengthLabel.SetBinding(Label.TextProperty, new Binding("SessionLengthInSeconds", converter: FindResource<IValueConverter>("SecondsToFormattedStringConverter")));
            detailsPanel.Children.Add(sessionLengthLabel);

            var playtimeTypeHeader = new FieldHeaderLabel();
            Grid.SetColumn(playtimeTypeHeader, 1);
            Grid.SetRow(playtimeTypeHeader, 1);
            playtimeTypeHeader.Text = Locale_Playtime.PlaytimeType_Label;
            detailsPanel.Children.Add(playtimeTypeHeader);

            var playtimeTypesLabel = new cLabel();
            Grid.SetColumn(playtimeTypesLabel, 1);
            Grid.SetRow(playtimeTypesLabel, 2);
            playtimeTypesLabel.SetBinding(Label.TextProperty, new Binding("PlaytimeTypes", converter: FindResource<IValueConverter>("ListToCommaSeperatedStringConverter")));
            // Visibility is driven by the list's Count through NumberZeroToBoolConverter, so the
            // binding path needs PlaytimeTypes to expose Count.
            playtimeTypesLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("PlaytimeTypes.Count", converter: FindResource<IValueConverter>("NumberZeroToBoolConverter")));
            detailsPanel.Children.Add(playtimeTypesLabel);

            var notesHeader = new FieldHeaderLabel();
            Grid.SetRow(notesHeader, 3);
            // No Text is assigned here; the header's content comes only from
            // NotesFieldHeaderLabelStyle.
            notesHeader.Style = FindResource<Style>("NotesFieldHeaderLabelStyle");
            detailsPanel.Children.Add(notesHeader);

            var commentLabel = new cLabel();
            Grid.SetRow(commentLabel, 4);
            Grid.SetColumnSpan(commentLabel, 2);
            commentLabel.SetBinding(Label.TextProperty, new Binding("Comment"));
            commentLabel.Style = FindResource<Style>("CommentLabelStyle");
            // Comment feeds both the text and, through StringEmptyToBoolConverter, the visibility
            // of this label.
            commentLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("Comment", converter: FindResource<IValueConverter>("StringEmptyToBoolConverter")));
            detailsPanel.Children.Add(commentLabel);

            journalItem.Content = detailsPanel;
            return journalItem;
        }

        /// <summary>
        /// The panel's own resources win over application resources when both hold the key. A
        /// stored value of another type makes the cast throw. A missing key returns default(T):
        /// null for styles, converters and templates, and a zero Thickness for DetailsPanelPadding.
        /// </summary>
        private T FindResource<T>(string key)
        {
            object value;
            if (Resources != null && Resources.TryGetValue(key, out value))
                return (T)value;
            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
                return (T)value;
            return default(T);
        }
    }
}
