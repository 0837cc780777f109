/*
 * Builds the row template for a history list of solid-food feedings. Each row is a ViewCell whose
 * grid shows a rounded icon and a details column (time, amount and types, reactions, notes), with
 * a view of the time since the previous entry underneath. The grid binds to the row item's
 * Activity, so most labels read from that activity. The previous-time-span view is rebound to the
 * cell's own BindingContext, so it reads from the whole row item. Styles and converters are
 * fetched from Application.Current.Resources by key, so those keys must already be registered when
 * a row is created.
 */
namespace DalbeTro.Pages.DailyActivities
{
    using FenraVel.Resx.DailyActivity.SolidFoodFeeding;
    using DalbeTro.Common.CustomControls;
    using DalbeTro.Common.CustomControls.Base;
    using DalbeTro.Pages.Base;

    using Syncfusion.XForms.Border;

    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    public partial class AllFeedingsHistoryPage : cBasePage
    {
        /// <summary>
        /// Wraps construction in a factory lambda, so each time the template creates content it
        /// gets a new cell and a new set of controls rather than shared instances.
        /// </summary>
        private DataTemplate LoadDataTemplate()
        {
            var dataTemplate = new DataTemplate(
                () =>
                {
                    // The cell is kept in a local because the previous-time-span view below binds
                    // to this exact instance.
                    var theViewCell = new ViewCell { StyleId = "theViewCell" };

                    // The 42-unit icon is centered in the 66-unit border, which leaves 12 units of
                    // background on each side ((66 - 42) / 2).
                    var iconBorder = new SfBorder
                                     {
                                         Margin = new Thickness(0, 4, 0, 6),
                                         BorderWidth = 0,
                                         BorderThickness = new Thickness(0),
                                         CornerRadius = new Thickness(40),
                                         WidthRequest = 66,
                                         HeightRequest = 66,
                                         HorizontalOptions = LayoutOptions.Center,
                                         VerticalOptions = LayoutOptions.Center,
                                         Content =
                                             new cImage
                                             {
                                                 StyleId = "Icon",
                                                 Source =
                                                     (ImageSource)((IMarkupExtension)new ImageResourceExtension
                                                                                     {
                                                                                         // Calls the markup extension directly with no
                                                                                         // service provider, turning the icon path constant
                                                                                         // into an ImageSource the way XAML would.
                                                                                         Source =
                                                                                             FenraVel.Common.Services
                                                                                                 .GlobalConstants.IconPaths
                                                                                                 .DailyActivities.SolidFoodFeeding
                                                                                     }).ProvideValue(null),
                                                 HeightRequest = 42,
                                                 WidthRequest = 42,
                                                 HorizontalOptions = LayoutOptions.Center,
                                                 VerticalOptions = LayoutOptions.Center,
                                                 Aspect = Aspect.AspectFit
                                             }
                                     };
                    // A dynamic resource is used instead of a fixed color, so the background
                    // follows later changes to the "ColorPrimaryDark" entry.
                    iconBorder.SetDynamicResource(SfBorder.BackgroundColorProperty, "ColorPrimaryDark");

                    var previousTimeSpanView = new ActivityHistoryPreviousTimeSpanView
                                               {
                                                   Margin = new Thickness(12, 12, 0, 0),
                                                   VerticalOptions = LayoutOptions.CenterAndExpand
                                               };
                    // Row 1 spanning both columns places this view below both the icon and the
                    // details, which share row 0.
                    Grid.SetRow(previousTimeSpanView, 1);
                    Grid.SetColumnSpan(previousTimeSpanView, 2);
                    // Overrides the Activity context the grid would pass down, so this view sees
                    // the full row item instead.
                    previousTimeSpanView.SetBinding(
                        BindableObject.BindingContextProperty,
                        new Binding("BindingContext", source: theViewCell));
                    // Resolved against the row item set just above, not the Activity. Because row
                    // 1 is Auto height, the view takes no space when hidden.
                    previousTimeSpanView.SetBinding(VisualElement.IsVisibleProperty, new Binding("HasPreviousTimeSpan"));

                    var timeLabel = new cLabel
                                    {
                                        Style = Application.Current.Resources["TimeLabelStyle"] as Style
                                    };
                    // Reads OccurredDate from the Activity and shows only its time part through
                    // the converter.
                    timeLabel.SetBinding(
                        Label.TextProperty,
                        new Binding(
                            "OccurredDate",
                            converter: Application.Current.Resources["DateTimeToTimeConverter"] as IValueConverter));

                    var amountAndTypesLabel = new cLabel { StyleId = "AmountAndTypes" };
                    // The "." path hands the whole Activity to the converter, so it can combine
                    // amount and types into one string.
                    amountAndTypesLabel.SetBinding(
                        Label.TextProperty,
                        new Binding(
                            ".",
                            converter: Application.Current.Resources["SolidFoodAmountAndTypesToString"] as IValueConverter));

                    var reactionsLabel = new cLabel();
                    // The Reactions collection is joined into a single comma-separated line by the
                    // converter.
                    reactionsLabel.SetBinding(
                        Label.TextProperty,
                        new Binding(
                            "Reactions",
                            converter: Application.Current.Resources["ListToCommaSeperatedStringConverter"] as IValueConverter));

                    var reactionsLayout = new StackLayout
                                          {
                                              Margin = new Thickness(0, 14, 0, 0),
                                              Spacing = 0,
                                              Children =
                                              {
                                                  new SubtleLabel
                                                  {
                                                      Text = Locale_SolidFoodFeeding.ReactionLabel,
                                                      Margin = DalbeTro.Common.Constants.HistoryLabelPadding
                                                  },
                                                  reactionsLabel
                                              }
                                          };
                    // Visibility is driven by Reactions.Count through the converter, so the
                    // heading and the list are shown or hidden together.
                    reactionsLayout.SetBinding(
                        VisualElement.IsVisibleProperty,
                        new Binding(
                            "Reactions.Count",
                            converter: Application.Current.Resources["NumberZeroToBoolConverter"] as IValueConverter));

                    // Children stack with no spacing and rely on their own margins for gaps. The
                    // notes label has no binding here, so it works from the Activity context
                    // passed down by the grid.
                    var detailsLayout = new StackLayout
                                        {
                                            Spacing = 0,
                                            Children =
                                            {
                                                timeLabel,
                                                new SubtleLabel
                                                {
                                                    StyleId = "AmountLabel",
                                                    Text = Locale_SolidFoodFeeding.AmountAndTypeHistoryLabel,
                                                    Margin = DalbeTro.Common.Constants.HistoryLabelPadding
                                                },
                                                amountAndTypesLabel,
                                                reactionsLayout,
                                                new NotesLabelForHistory
                                                {
                                                    Margin = new Thickness(0, 14, 0, 0)
                                                }
                                            }
                                        };
                    // The row is left at its default of 0, so the details sit beside the icon in
                    // the top row.
                    Grid.SetColumn(detailsLayout, 1);

                    // The 1* and 3* columns split the free width 1:3. For example, at a width of
                    // 360, subtracting 22 for horizontal padding and 3 for column spacing leaves
                    // 335, so the columns are 83.75 and 251.25.
                    var grid = new Grid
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
                                       new ColumnDefinition { Width = GridLength.Star },
                                       new ColumnDefinition { Width = new GridLength(3, GridUnitType.Star) }
                                   },
                                   Children =
                                   {
                                       iconBorder,
                                       previousTimeSpanView,
                                       detailsLayout
                                   }
                               };
                    // Every child except the previous-time-span view inherits this Activity
                    // context.
                    grid.SetBinding(BindableObject.BindingContextProperty, new Binding("Activity"));

                    // The grid becomes the visible content of the cell that the factory returns.
                    theViewCell.View = grid;

                    return theViewCell;
                });

            // Hands back the template, not a cell. Rows are only created when the template's
            // factory is invoked.
            return dataTemplate;
        }
    }
}
