/*
 * Builds in code the journal view for one oral-care entry: a JournalItemView that wraps a grid of
 * labels with five auto-sized rows and two columns. The item view binds to its whole binding
 * context. The inner grid rebinds its context to that object's Activity, so every label path below
 * resolves against the activity. Styles, the control template and converters are looked up by key,
 * first in this panel's resources and then in the application's. Each call creates a new, separate
 * view tree.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using DalbeTro.Pages.MainPage.Parts;

using DalbeTro.Common.CustomControls.Base;
using DalbeTro.Common.CustomControls;
using DalbeTro.Common.Resources.Converters;

using FenraVel.Common.Services;
using FenraVel.Resx.Shared;
using FenraVel.Resx.BabyCare.OralCare;

namespace DalbeTro.Pages.MainPage
{
    public partial class DailyJournalPanel : Grid
    {
        /// <summary>
        /// Every resource key used below is resolved while this runs, so each one must already
        /// exist in the panel or application resources before the call.
        /// </summary>
        internal object LoadOralCareJournalItemTemplate()
        {
            // Prefers the panel's own dictionary. Otherwise it falls back to the application
            // dictionary's indexer, which does not return null when the key is missing from both.
            object FindResource(string key) =>
                Resources.TryGetValue(key, out var value) ? value : Application.Current.Resources[key];

            // The icon comes from calling an ImageResourceExtension directly with no service
            // provider, and the result is cast to ImageSource.
            var journalItemView = new JournalItemView
            {
                ControlTemplate = (ControlTemplate)FindResource("JournalItemTemplate"),
                BP_IconSource = (ImageSource)((IMarkupExtension)new ImageResourceExtension
                {
                    Source = GlobalConstants.IconPaths.BabyCare.OralCare,
                }).ProvideValue(null),
            };
            // Path "." hands the view's whole binding context to BP_Activity, not one of its
            // properties.
            journalItemView.SetBinding(JournalItemView.BP_ActivityProperty, new Binding { Path = "." });

            // The star widths split the space 1:2, so column 0 gets a third of the width. Because
            // every row is Auto, a row whose labels are all hidden takes no height.
            var rootContentLayout = new Grid
            {
                Padding = (Thickness)FindResource("DetailsPanelPadding"),
                RowSpacing = 0,
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(1.0, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(2.0, GridUnitType.Star) }
                },
            };
            // From here on, binding paths are relative to Activity. A context without that
            // property leaves every label below unbound.
            rootContentLayout.SetBinding(BindableObject.BindingContextProperty, new Binding { Path = "Activity" });

            #region Session time Label

            var _sessionTimeLabel = new cLabel
            {
                Style = (Style)FindResource("TimeLabelStyle"),
            };
            // Column span 2 lets the time use the full width of row 0.
            Grid.SetColumnSpan(_sessionTimeLabel, 2);
            _sessionTimeLabel.SetBinding(
                cLabel.TextProperty,
                new Binding
                {
                    Path = "OccurredDate",
                    Converter = (IValueConverter)FindResource("DateTimeToTimeConverter"),
                }
            );
            rootContentLayout.Children.Add(_sessionTimeLabel);
            #endregion

            #region BabyMood Label

            var _babyMoodLabel = new cLabel
            {
                Style = (Style)FindResource("BabyMoodAndCryingIntensityLabelStyle"),
            };
            // Column 1 with a row span of 2 puts the mood in the right column across rows 0 and 1.
            Grid.SetColumn(_babyMoodLabel, 1);
            Grid.SetRowSpan(_babyMoodLabel, 2);
            _babyMoodLabel.SetBinding(
                cLabel.TextProperty,
                new Binding
                {
                    Path = "BabyMood",
                    Converter = (IValueConverter)FindResource("BabyMoodEnumToIconStringConverter"),
                }
            );
            // The same BabyMood value is bound twice: once as the icon text and once through a
            // converter that controls whether the label is shown at all.
            _babyMoodLabel.SetBinding(
                VisualElement.IsVisibleProperty,
                new Binding
                {
                    Path = "BabyMood",
                    Converter = (IValueConverter)FindResource("EnumDefinedToBoolConverter"),
                }
            );
            rootContentLayout.Children.Add(_babyMoodLabel);
            #endregion

            #region SessionLength Label (x2)

            // The header text is a fixed localized string, not a binding. It sits in row 1 above
            // its value in row 2.
            var _sessionLengthFieldHeaderLabel = new FieldHeaderLabel
            {
                Text = Locale_Shared.History_SessionLength,
            };
            Grid.SetRow(_sessionLengthFieldHeaderLabel, 1);
            rootContentLayout.Children.Add(_sessionLengthFieldHeaderLabel);

            var _sessionLengthValuelabel = new cLabel();
            Grid.SetRow(_sessionLengthValuelabel, 2);
            // The session length is stored in seconds and turned into display text by the
            // converter.
            _sessionLengthValuelabel.SetBinding(
                cLabel.TextProperty,
                new Binding
                {
                    Path = "SessionLengthInSeconds",
                    Converter = (IValueConverter)FindResource("SecondsToFormattedStringConverter"),
                }
            );
            rootContentLayout.Children.Add(_sessionLengthValuelabel);

            #endregion

            #region ItemsUsed Label (x2)

            // This header shares row 1 with the session-length header and sits in the right
            // column.
            var _itemsUsedLabel = new FieldHeaderLabel
            {
                Text = Locale_OralCare.ItemsUsed_HistoryLabel,
            };
            Grid.SetRow(_itemsUsedLabel, 1);
            Grid.SetColumn(_itemsUsedLabel, 1);
            rootContentLayout.Children.Add(_itemsUsedLabel);

            var _itemsUsedDetails = new cLabel();
            Grid.SetColumn(_itemsUsedDetails, 1);
            Grid.SetRow(_itemsUsedDetails, 2);
            // Bound without a converter, so it shows the already formatted string as it is.
            _itemsUsedDetails.SetBinding(
                cLabel.TextProperty,
                new Binding
                {
                    Path = "FormattedStringItemsUsed",
                }
            );
            // Visibility follows the same string through StringEmptyToBoolConverter, so the header
            // above stays visible even when this value label is hidden.
            _itemsUsedDetails.SetBinding(
                VisualElement.IsVisibleProperty,
                new Binding
                {
                    Path = "FormattedStringItemsUsed",
                    Converter = (IValueConverter)FindResource("StringEmptyToBoolConverter"),
                }
            );
            rootContentLayout.Children.Add(_itemsUsedDetails);
            #endregion

            #region GeneralComments Label

            // Only a style is applied here. No Text is set in code.
            var _generalCommentsLabel = new FieldHeaderLabel
            {
                Style = (Style)FindResource("NotesFieldHeaderLabelStyle"),
            };
            Grid.SetRow(_generalCommentsLabel, 3);
            rootContentLayout.Children.Add(_generalCommentsLabel);
            #endregion

            #region GeneralCommentDetails Label

            var _generalCommentDetailsLabel = new cLabel
            {
                Style = (Style)FindResource("CommentLabelStyle"),
            };
            // Row 4 with a span of 2 gives the comment the full width under the notes header.
            Grid.SetRow(_generalCommentDetailsLabel, 4);
            Grid.SetColumnSpan(_generalCommentDetailsLabel, 2);
            _generalCommentDetailsLabel.SetBinding(
                cLabel.TextProperty,
                new Binding
                {
                    Path = "Comment",
                }
            );
            // As with the items used, only the value label is hidden by the converter, not its
            // header.
            _generalCommentDetailsLabel.SetBinding(
                VisualElement.IsVisibleProperty,
                new Binding
                {
                    Path = "Comment",
                    Converter = (IValueConverter)FindResource("StringEmptyToBoolConverter"),
                }
            );
            rootContentLayout.Children.Add(_generalCommentDetailsLabel);
            #endregion

            // The content is set only after the grid holds all its children, and the wrapper is
            // returned ready to be given a binding context.
            journalItemView.Content = rootContentLayout;

            return journalItemView;
        }
    }
}
