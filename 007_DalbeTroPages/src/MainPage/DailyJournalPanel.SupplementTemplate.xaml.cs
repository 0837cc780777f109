/*
 * Builds, in code, the data template that shows one supplement activity in the daily journal: an
 * icon and a details panel with the time, the supplements given, any reactions and a notes
 * section. The outer JournalItemView receives the whole bound item. The details panel rebinds its
 * context to that item's Activity, so every label inside it binds to properties of the activity.
 * Each supplement usage comes from a nested item template. Every style and converter is looked up
 * by key through GetStaticResource.
 */
using FenraVel.Common.Services;
using FenraVel.Resx.Health.Supplement;
using DalbeTro.Common.CustomControls;
using DalbeTro.Common.CustomControls.Base;
using DalbeTro.Pages.MainPage.Parts;
using Xamarin.Forms;

namespace DalbeTro.Pages.MainPage
{
    public partial class DailyJournalPanel : Grid
    {
        private object LoadSupplementJournalTemplate()
        {
            var journalItem = new JournalItemView
            {
                ControlTemplate = (ControlTemplate)GetStaticResource("JournalItemTemplate"),
                BP_IconSource = (ImageSource)new ImageResourceExtension
                {
                    // The markup extension is called directly with a null service provider to turn
                    // the icon path into an ImageSource.
                    Source = GlobalConstants.IconPaths.Health.Supplement,
                }.ProvideValue(null),
            };
            journalItem.SetBinding(JournalItemView.BP_ActivityProperty, new Binding("."));

            var details = new StackLayout
            {
                Padding = (Thickness)GetStaticResource("DetailsPanelPadding"),
                Spacing = 0,
            };
            // From here on, child bindings such as OccurredDate, SupplementUsages, Reactions and
            // Comment resolve against the Activity object, not the journal item.
            details.SetBinding(BindingContextProperty, new Binding("Activity"));

            var timeLabel = new cLabel
            {
                Style = (Style)GetStaticResource("TimeLabelStyle")
            };
            timeLabel.SetBinding(Label.TextProperty, new Binding("OccurredDate",
                converter: (IValueConverter)GetStaticResource("DateTimeToTimeConverter")));
            details.Children.Add(timeLabel);

            //SupplementUsages
            var supplementUsages = new StackLayout
            {
                Margin = new Thickness(0, 3, 0, 0),
                Spacing = 3,
            };
            supplementUsages.SetBinding(BindableLayout.ItemsSourceProperty, new Binding("SupplementUsages"));
            // The factory runs once for each element of SupplementUsages, and each element becomes
            // the binding context of the label it returns.
            BindableLayout.SetItemTemplate(supplementUsages, new DataTemplate(LoadSupplementUsageTemplate));
            details.Children.Add(supplementUsages);

            var reactionHeader = new FieldHeaderLabel
            {
                Text = Locale_Supplement.SupplementReaction_Label,
                Margin = (Thickness)GetStaticResource("FieldHeaderLabelMarginMediumFontValueSize")
            };
            // The header and the reaction label share the same Reactions.Count binding and
            // converter, so they appear or hide together.
            reactionHeader.SetBinding(IsVisibleProperty, new Binding("Reactions.Count",
                converter: (IValueConverter)GetStaticResource("NumberZeroToBoolConverter")));
            details.Children.Add(reactionHeader);

            var reactionLabel = new cLabel
            {
                Margin = new Thickness(0, 0, 0, 1),
                Style = (Style)GetStaticResource("ReactionLabelStyle")
            };
            reactionLabel.SetBinding(Label.TextProperty, new Binding("Reactions",
                converter: (IValueConverter)GetStaticResource("ListToCommaSeperatedStringConverter")));
            reactionLabel.SetBinding(IsVisibleProperty, new Binding("Reactions.Count",
                converter: (IValueConverter)GetStaticResource("NumberZeroToBoolConverter")));
            details.Children.Add(reactionLabel);

            var notesHeader = new FieldHeaderLabel
            {
                Style = (Style)GetStaticResource("NotesFieldHeaderLabelStyle")
            };
            // This header has no visibility binding, so it stays shown even when the comment label
            // below is hidden.
            details.Children.Add(notesHeader);

            var commentLabel = new cLabel
            {
                Style = (Style)GetStaticResource("CommentLabelStyle")
            };
            commentLabel.SetBinding(Label.TextProperty, new Binding("Comment"));
            commentLabel.SetBinding(IsVisibleProperty, new Binding("Comment",
                converter: (IValueConverter)GetStaticResource("StringEmptyToBoolConverter")));
            details.Children.Add(commentLabel);

            journalItem.Content = details;
            return journalItem;
        }

        /// <summary>
        /// One supplement given: its name with the amount and dosage type.
        /// </summary>
        private object LoadSupplementUsageTemplate()
        {
            var usage = new Common.CustomControls.Base.cLabel();
            // The binding context here is one element of SupplementUsages, not the activity.
            usage.SetBinding(Label.TextProperty, "SupplementDosageAmountAndType");
            return usage;
        }

        /// <summary>
        /// Resources on this panel take precedence, so a key defined here overrides an
        /// application-level resource with the same name. Otherwise the lookup falls back to the
        /// application's dictionary.
        /// </summary>
        private object GetStaticResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            return Application.Current.Resources[key];
        }
    }
}
