/*
 * Builds, in code, the view for one breast-feeding entry in the daily journal as part of the
 * DailyJournalPanel grid. LoadBreastFeedingJournalItem wraps a details grid in a templated
 * JournalItemView: a time line, a two-by-two summary of total length and last used breast, a list
 * of paused intervals, then a notes header and the comment. Each paused-interval row comes from
 * LoadPausedIntervalItem, which the list uses as its item template. Styles, converters and
 * paddings are looked up by key through FindStaticResource, which checks the new item view, then
 * this panel, then the application.
 */
using DalbeTro.Common.Resources.Converters;
using FenraVel.Common.PCL.ViewModels.Base;
using FenraVel.Common.Services;
using DalbeTro.Common.CustomControls;
using DalbeTro.Common.CustomControls.Base;
using DalbeTro.Pages.MainPage.Parts;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DalbeTro.Pages.MainPage
{
    public partial class DailyJournalPanel : Grid
    {
        private object LoadBreastFeedingJournalItem()
        {
            // A fresh view is built on each call, so the method can serve as a DataTemplate
            // factory for journal entries.
            var journalItemView = new JournalItemView();
            journalItemView.ControlTemplate = (ControlTemplate)FindStaticResource(journalItemView, "JournalItemTemplate");
            // The image markup extension is used outside XAML here, so ProvideValue is called
            // directly with no service provider.
            journalItemView.BP_IconSource = (ImageSource)((IMarkupExtension)new ImageResourceExtension
            {
                Source = GlobalConstants.IconPaths.DailyActivities.BreastFeeding
            }).ProvideValue(null);
            // The item view gets the whole binding context, while the details panel below rebinds
            // to its Activity property.
            journalItemView.SetBinding(JournalItemView.BP_ActivityProperty, new Binding("."));

            var detailsPanel = new Grid
            {
                Padding = (Thickness)FindStaticResource(journalItemView, "DetailsPanelPadding"),
                RowSpacing = 0,
                StyleId = "DetailsPanel",
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto }
                }
            };
            // From here on every binding in the details panel is relative to Activity, not to the
            // journal entry itself.
            detailsPanel.SetBinding(BindingContextProperty, new Binding("Activity"));

            //initialiting the Time label
            var timeLabel = new cLabel
            {
                Style = (Style)FindStaticResource(journalItemView, "TimeLabelStyle"),
                StyleId = "Time"
            };
            // Binding to "." hands the converter the whole activity, so one converter can build
            // the text from more than one of its values.
            timeLabel.SetBinding(Label.TextProperty, new Binding(".", converter: (IValueConverter)FindStaticResource(journalItemView, "BreastFeedingToStartAndEndStringConverter")));
            detailsPanel.Children.Add(timeLabel);

            var summaryGrid = new Grid
            {
                RowSpacing = 0,
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto }
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Star }
                }
            };
            // Row 1 of the details panel holds the summary: headers in row 0, values in row 1,
            // total length on the left and last used on the right.
            Grid.SetRow(summaryGrid, 1);

            var totalLengthLabel = new FieldHeaderLabel { Text = FenraVel.Resx.Main.Locale_DailyJournal.BreastFeeding_TotalLength, StyleId = "BFTotalLengthLabel" };
            summaryGrid.Children.Add(totalLengthLabel);

            var totalLength = new cLabel { StyleId = "TotalLength" };
            Grid.SetRow(totalLength, 1);
            totalLength.SetBinding(Label.TextProperty, new Binding("TotalSessionLength", converter: (IValueConverter)FindStaticResource(journalItemView, "SecondsToFormattedStringConverter")));
            summaryGrid.Children.Add(totalLength);

            var lastUsedLabel = new FieldHeaderLabel
            {
                Text = FenraVel.Resx.DailyActivity.BreastFeeding.Locale_BreastFeeding.History_LastUsed_Label,
                StyleId = "LastUsedLabel"
            };
            Grid.SetColumn(lastUsedLabel, 1);
            summaryGrid.Children.Add(lastUsedLabel);

            var lastUsed = new cLabel { StyleId = "LastUsed" };
            Grid.SetRow(lastUsed, 1);
            lastUsed.SetBinding(Label.TextProperty, new Binding("LastUsedBreast", converter: (IValueConverter)FindStaticResource(journalItemView, "BreastFeedingEnumToStringConverter")));
            Grid.SetColumn(lastUsed, 1);
            summaryGrid.Children.Add(lastUsed);

            detailsPanel.Children.Add(summaryGrid);

            //paused intervals header and list
            var pausedIntervalsPanel = new StackLayout
            {
                Spacing = 0,
                Margin = new Thickness(0, 4, 0, 0)
            };
            Grid.SetRow(pausedIntervalsPanel, 2);
            // Visibility follows the count of the paused-interval collection through the converter
            // under that key, so the header and list are shown or hidden together.
            pausedIntervalsPanel.SetBinding(IsVisibleProperty, new Binding("PausedForInterruptionsSummaryForReporting.Count",
                converter: (IValueConverter)FindStaticResource(journalItemView, "NumberZeroToBoolConverter")));

            // These column widths match the rows built by LoadPausedIntervalItem, so headers line
            // up with values; change both together. At 315 units wide, 15 is fixed and the
            // remaining 300 split 3:1.5, giving 200 and 100.
            var pausedIntervalsHeader = new Grid
            {
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(15) },
                    new ColumnDefinition { Width = new GridLength(3, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(1.5, GridUnitType.Star) }
                }
            };
            // With no column set, the count header sits in column 0, above each row's count.
            pausedIntervalsHeader.Children.Add(new FieldHeaderLabel { Text = FenraVel.Resx.DailyActivity.BreastFeeding.Locale_BreastFeeding.Interruption_CountLabel });
            var pausedForLabel = new FieldHeaderLabel { Text = FenraVel.Resx.DailyActivity.BreastFeeding.Locale_BreastFeeding.Interval_PausedFor_Label };
            Grid.SetColumn(pausedForLabel, 1);
            pausedIntervalsHeader.Children.Add(pausedForLabel);
            var intervalLengthLabel = new FieldHeaderLabel { Text = FenraVel.Resx.DailyActivity.BreastFeeding.Locale_BreastFeeding.Interval_Length_Label };
            Grid.SetColumn(intervalLengthLabel, 2);
            pausedIntervalsHeader.Children.Add(intervalLengthLabel);
            pausedIntervalsPanel.Children.Add(pausedIntervalsHeader);

            var pausedIntervalsList = new StackLayout { Spacing = 0 };
            pausedIntervalsList.SetBinding(BindableLayout.ItemsSourceProperty, new Binding("PausedForInterruptionsSummaryForReporting"));
            // The DataTemplate calls LoadPausedIntervalItem for each item in the bound collection,
            // and that item becomes the row's binding context.
            BindableLayout.SetItemTemplate(pausedIntervalsList, new DataTemplate(LoadPausedIntervalItem));
            pausedIntervalsPanel.Children.Add(pausedIntervalsList);

            detailsPanel.Children.Add(pausedIntervalsPanel);

            //comment
            var notesHeader = new FieldHeaderLabel { Style = (Style)FindStaticResource(journalItemView, "NotesFieldHeaderLabelStyle") };
            // Rows 3 and 4 close the details panel with the notes header and the comment text
            // beneath it.
            Grid.SetRow(notesHeader, 3);
            detailsPanel.Children.Add(notesHeader);

            var commentLabel = new cLabel { Style = (Style)FindStaticResource(journalItemView, "CommentLabelStyle") };
            Grid.SetRow(commentLabel, 4);
            commentLabel.SetBinding(Label.TextProperty, new Binding("Comment"));
            // Visibility comes from the comment text through the converter under that key, so it
            // follows the comment's value.
            commentLabel.SetBinding(IsVisibleProperty, new Binding("Comment", converter: (IValueConverter)FindStaticResource(journalItemView, "StringEmptyToBoolConverter")));
            detailsPanel.Children.Add(commentLabel);

            // The finished details grid becomes the content shown inside the item view's control
            // template.
            journalItemView.Content = detailsPanel;
            return journalItemView;
        }

        /// <summary>
        /// One row of the paused intervals: how often the feeding paused for a reason, the reason
        /// and how long those pauses took.
        /// </summary>
        private object LoadPausedIntervalItem()
        {
            // Widths repeat the header grid in LoadBreastFeedingJournalItem; the two must stay
            // equal for the columns to align.
            var row = new Grid
            {
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(15) },
                    new ColumnDefinition { Width = new GridLength(3, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(1.5, GridUnitType.Star) }
                }
            };
            var count = new cLabel();
            // Count, Reason and TotalLength are read from the paused-interval item bound to this
            // row.
            count.SetBinding(Label.TextProperty, "Count");
            row.Children.Add(count);
            var reason = new cLabel();
            reason.SetBinding(Label.TextProperty, "Reason");
            Grid.SetColumn(reason, 1);
            row.Children.Add(reason);
            var length = new cLabel();
            // Unlike the other converters, this one is created per row rather than looked up as a
            // resource.
            length.SetBinding(Label.TextProperty, new Binding("TotalLength", converter: new TimeSpanToShortFormattedStringConverter()));
            Grid.SetColumn(length, 2);
            row.Children.Add(length);
            return row;
        }

        private object FindStaticResource(VisualElement scope, string key)
        {
            // The scope element's own resources win over this panel's, and both win over the
            // application's.
            if (scope.Resources.TryGetValue(key, out var value) || Resources.TryGetValue(key, out value))
                return value;
            // The application dictionary is the last place searched; its indexer throws when the
            // key is absent, so every key used above must exist in one of the three dictionaries.
            return Application.Current.Resources[key];
        }
    }
}
