/*
 * Builds the list cell that shows one bottle-feeding entry in the feedings history. The cell has a
 * round icon on the left; on the right it shows the time, amount and contents headers with a
 * per-item list, reactions and notes; a previous-time-span strip runs across the bottom row. The
 * outer grid takes its binding context from the row item's Activity, so most inner bindings
 * resolve against that activity, while the strip is rebound to the cell's own context. Styles and
 * converters come through GetTemplateResource, which checks the page's resources before the
 * application's.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using DalbeTro.Common.CustomControls;
using DalbeTro.Common.CustomControls.Base;
using DalbeTro.Pages.Base;
using FenraVel.Common.PCL.Models;
using FenraVel.Common.Services;
using FenraVel.Resx.DailyActivity.BottleFeeding;
using Syncfusion.XForms.Border;

namespace DalbeTro.Pages.DailyActivities
{
    public partial class AllFeedingsHistoryPage : cBasePage
    {
        private ViewCell CreateBottleFeedingCell()
        {
            // The StyleId gives the cell a fixed identifier that can be looked up by name.
            var viewCell = new ViewCell { StyleId = "theViewCell" };

            var activityGrid = new Grid
            {
                Padding = new Thickness(5, 16, 17, 14),
                VerticalOptions = LayoutOptions.FillAndExpand,
                RowSpacing = 0,
                ColumnSpacing = 3,
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto }
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(3, GridUnitType.Star) }
                }
            };
            // From here on, paths such as OccurredDate, ContentItems and Reactions are read from
            // the Activity object, not from the row item itself.
            activityGrid.SetBinding(BindableObject.BindingContextProperty, "Activity");

            var iconBorder = new SfBorder
            {
                Margin = new Thickness(0, 4, 0, 6),
                BorderWidth = 0,
                BorderThickness = new Thickness(0),
                CornerRadius = new Thickness(40),
                WidthRequest = 66,
                HeightRequest = 66,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
            // A dynamic resource rather than a fixed colour, so the circle follows a later change
            // to ColorPrimaryDark.
            iconBorder.SetDynamicResource(SfBorder.BackgroundColorProperty, "ColorPrimaryDark");

            var icon = new cImage
            {
                StyleId = "Icon",
                Source = (ImageSource)((IMarkupExtension)new ImageResourceExtension { Source = GlobalConstants.IconPaths.DailyActivities.BottleFeeding }).ProvideValue(null),
                HeightRequest = 42,
                WidthRequest = 42,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                Aspect = Aspect.AspectFit
            };
            iconBorder.Content = icon;
            activityGrid.Children.Add(iconBorder);

            var previousTimeSpanView = new ActivityHistoryPreviousTimeSpanView
            {
                Margin = new Thickness(12, 12, 0, 0),
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            Grid.SetRow(previousTimeSpanView, 1);
            // Row 1 spanning both columns places the strip beneath both the icon and the details.
            Grid.SetColumnSpan(previousTimeSpanView, 2);
            // The grid's context is the Activity, so without this binding the strip would inherit
            // it. Binding to the ViewCell's BindingContext gives it the whole row item, which is
            // also where HasPreviousTimeSpan on the next line is read.
            previousTimeSpanView.SetBinding(BindableObject.BindingContextProperty, new Binding("BindingContext", source: viewCell));
            previousTimeSpanView.SetBinding(VisualElement.IsVisibleProperty, "HasPreviousTimeSpan");
            activityGrid.Children.Add(previousTimeSpanView);

            var detailsLayout = new StackLayout { Spacing = 0 };
            // Column 1 holds the details and takes three of the four star units, leaving one for
            // the icon.
            Grid.SetColumn(detailsLayout, 1);

            var timeLabel = new cLabel { Style = (Style)GetTemplateResource("TimeLabelStyle") };
            timeLabel.SetBinding(Label.TextProperty, new Binding("OccurredDate", converter: (IValueConverter)GetTemplateResource("DateTimeToTimeConverter")));
            detailsLayout.Children.Add(timeLabel);

            var headerGrid = new Grid
            {
                ColumnSpacing = 7,
                Margin = DalbeTro.Common.Constants.HistoryLabelPadding,
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) }
                }
            };
            headerGrid.Children.Add(new SubtleLabel { Text = Locale_BottleFeeding.AmountLabel });
            var contentsHeader = new SubtleLabel { Text = Locale_BottleFeeding.ContentsLabel };
            Grid.SetColumn(contentsHeader, 1);
            headerGrid.Children.Add(contentsHeader);
            detailsLayout.Children.Add(headerGrid);

            var contentItemsLayout = new StackLayout { Spacing = 2 };
            contentItemsLayout.SetBinding(BindableLayout.ItemsSourceProperty, "ContentItems");
            // Each entry in ContentItems gets its own view built by CreateContentItemView. The
            // layout rebuilds those children whenever the bound source is replaced.
            BindableLayout.SetItemTemplate(contentItemsLayout, new DataTemplate(CreateContentItemView));
            detailsLayout.Children.Add(contentItemsLayout);

            var reactionsLayout = new StackLayout
            {
                Margin = new Thickness(0, 14, 0, 0),
                Spacing = 0
            };
            // Whether the reactions section shows depends on Reactions.Count, passed through the
            // converter from the resources.
            reactionsLayout.SetBinding(VisualElement.IsVisibleProperty, new Binding("Reactions.Count", converter: (IValueConverter)GetTemplateResource("NumberZeroToBoolConverter")));
            reactionsLayout.Children.Add(new SubtleLabel
            {
                Text = Locale_BottleFeeding.ReactionLabel,
                Margin = DalbeTro.Common.Constants.HistoryLabelPadding
            });
            var reactionsLabel = new cLabel();
            // The converter turns the whole Reactions list into one line of text for a single
            // label.
            reactionsLabel.SetBinding(Label.TextProperty, new Binding("Reactions", converter: (IValueConverter)GetTemplateResource("ListToCommaSeperatedStringConverter")));
            reactionsLayout.Children.Add(reactionsLabel);
            detailsLayout.Children.Add(reactionsLayout);

            detailsLayout.Children.Add(new NotesLabelForHistory { Margin = new Thickness(0, 15, 0, 0) });
            activityGrid.Children.Add(detailsLayout);

            viewCell.View = activityGrid;
            return viewCell;
        }

        /// <summary>
        /// Looks up a key in the page's Resources first, so a page entry overrides an application
        /// entry with the same key. The null check covers a page with no dictionary. The
        /// application dictionary is read through its indexer, so a key missing from both places
        /// throws instead of returning null.
        /// </summary>
        private object GetTemplateResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out object value))
                return value;
            return Application.Current.Resources[key];
        }
    }
}
