/*
 * Builds in code the data template for a solid-food feeding journal entry. Each time the template
 * is inflated, it creates a JournalItemView that takes its control template and icon from
 * resources and its activity from the list item. Inside it sits a vertical details panel whose
 * labels show time, amount, foods, reactions and comment. Resources are looked up first in this
 * panel's own dictionary, then in the application's.
 */
using FenraVel.Common.Services;
using FenraVel.Resx.DailyActivity.SolidFoodFeeding;
using DalbeTro.Common.CustomControls;
using DalbeTro.Common.CustomControls.Base;
using DalbeTro.Pages.MainPage.Parts;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace DalbeTro.Pages.MainPage
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DailyJournalPanel : Grid
    {
        /// <summary>
        /// Looks in the panel's resources first and falls back to the application-wide dictionary
        /// through its indexer, so a key absent from both throws instead of yielding null.
        /// </summary>
        private object GetResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            return Application.Current.Resources[key];
        }

        private DataTemplate CreateSolidFoodFeedingTemplate()
        {
            // The factory runs once per created item, so every item gets its own controls and its
            // own name scope.
            return new DataTemplate(() =>
            {
                var detailsPanel = new StackLayout();
                var itemView = new JournalItemView();

                // A private name scope on the item view makes a FindByName("DetailsPanel") lookup
                // from the view resolve this item's panel rather than another item's.
                var nameScope = new NameScope();
                NameScope.SetNameScope(itemView, nameScope);
                ((INameScope)nameScope).RegisterName("DetailsPanel", detailsPanel);
                if (detailsPanel.StyleId == null)
                    detailsPanel.StyleId = "DetailsPanel";

                itemView.ControlTemplate = (ControlTemplate)GetResource("JournalItemTemplate");
                var iconSource = new ImageResourceExtension { Source = GlobalConstants.IconPaths.DailyActivities.SolidFoodFeeding };
                // The markup extension is evaluated by hand with no service provider, since no
                // XAML parser is involved here.
                itemView.BP_IconSource = (ImageSource)((IMarkupExtension)iconSource).ProvideValue(null);
                // Path "." binds the whole list item, not one of its properties.
                itemView.SetBinding(JournalItemView.BP_ActivityProperty, new Binding("."));

                // From here on, the panel's child bindings resolve against the item's Activity, so
                // paths such as "Amount" and "Reactions.Count" name Activity members.
                detailsPanel.SetBinding(BindableObject.BindingContextProperty, new Binding("Activity"));
                detailsPanel.Padding = (Thickness)GetResource("DetailsPanelPadding");
                detailsPanel.Spacing = 0d;

                var timeLabel = new cLabel();
                timeLabel.SetBinding(Label.TextProperty, new Binding("OccurredDate", converter: (IValueConverter)GetResource("DateTimeToTimeConverter")));
                timeLabel.Style = (Style)GetResource("TimeLabelStyle");
                detailsPanel.Children.Add(timeLabel);

                var amountLabel = new cLabel();
                amountLabel.SetBinding(Label.TextProperty, new Binding("Amount"));
                amountLabel.Margin = new Thickness(0d, 3d, 0d, 0d);
                // Visibility comes from the same Amount value passed through the converter.
                amountLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("Amount", converter: (IValueConverter)GetResource("StringEmptyToBoolConverter")));
                detailsPanel.Children.Add(amountLabel);

                var foodsLabel = new cLabel();
                foodsLabel.Margin = new Thickness(0d, 3d, 0d, 0d);
                foodsLabel.SetBinding(Label.TextProperty, new Binding("TypesOfFood", converter: (IValueConverter)GetResource("ListToCommaSeperatedStringConverter")));
                detailsPanel.Children.Add(foodsLabel);

                var reactionHeader = new FieldHeaderLabel();
                reactionHeader.Text = Locale_SolidFoodFeeding.ReactionLabel;
                reactionHeader.Margin = (Thickness)GetResource("FieldHeaderLabelMarginMediumFontValueSize");
                // The header and the reactions label share the same binding and converter, so they
                // are shown or hidden together.
                reactionHeader.SetBinding(VisualElement.IsVisibleProperty, new Binding("Reactions.Count", converter: (IValueConverter)GetResource("NumberZeroToBoolConverter")));
                detailsPanel.Children.Add(reactionHeader);

                var reactionsLabel = new cLabel();
                reactionsLabel.SetBinding(Label.TextProperty, new Binding("Reactions", converter: (IValueConverter)GetResource("ListToCommaSeperatedStringConverter")));
                reactionsLabel.Margin = new Thickness(0d, 0d, 0d, 1d);
                reactionsLabel.Style = (Style)GetResource("ReactionLabelStyle");
                reactionsLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("Reactions.Count", converter: (IValueConverter)GetResource("NumberZeroToBoolConverter")));
                detailsPanel.Children.Add(reactionsLabel);

                var notesHeader = new FieldHeaderLabel();
                notesHeader.Style = (Style)GetResource("NotesFieldHeaderLabelStyle");
                // The notes header has no visibility binding of its own, unlike the comment label
                // below it.
                detailsPanel.Children.Add(notesHeader);

                var commentLabel = new cLabel();
                commentLabel.SetBinding(Label.TextProperty, new Binding("Comment"));
                commentLabel.Style = (Style)GetResource("CommentLabelStyle");
                commentLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("Comment", converter: (IValueConverter)GetResource("StringEmptyToBoolConverter")));
                detailsPanel.Children.Add(commentLabel);

                // The filled panel becomes the content slot of the item view's control template.
                itemView.Content = detailsPanel;
                return itemView;
            });
        }
    }
}
