/*
 * Builds the feedings history page in code: a date-grouped list picks breast, bottle or solid-food
 * row templates, with a busy spinner overlaid.
 */
using System;
using FenraVel.Resx.DailyActivity.BreastFeeding;
using DalbeTro.Common.Resources.GroupingDescriptors;
using DalbeTro.Pages.Base;
using Xamarin.Forms;

namespace DalbeTro.Pages.DailyActivities
{
    public partial class AllFeedingsHistoryPage
    {
        /// <summary>
        /// Resources are registered first because the template selector and group header later look
        /// them up by key.
        /// </summary>
        private void InitializeComponent()
        {
            thisPage = this;
            HistoryList = new DalbeTro.Common.CustomControls.Base.cListView();
            BusyIndicator = new ActivityIndicator();

            this.Title = FenraVel.Resx.Settings.MenuItems.Locale_MenuItems.DailyActivity_AllFeedings;
            BindingContext = Locator.AllFeedingsHistoryViewModel;
            this.SetDynamicResource(BackgroundColorProperty, "PageBackgroundColor");

            this.Padding = new Thickness(0);

            Resources.Add("BreastFeedingToStartAndEndStringConverter", new Common.Resources.Converters.BreastFeedingToStartAndEndStringConverter());
            Resources.Add("ListToCommaSeperatedStringConverter", new Common.Resources.Converters.ListToCommaSeperatedStringConverter());
            Resources.Add("NumberZeroToBoolConverter", new Common.Resources.Converters.NumberZeroToBoolConverter());
            Resources.Add("TimeSpanToShortFormattedStringConverter", new Common.Resources.Converters.TimeSpanToShortFormattedStringConverter());
            Resources.Add("SolidFoodAmountAndTypesToString", new Common.Resources.Converters.SolidFoodAmountAndTypesToString());
            Resources.Add("SecondsToShortFormattedStringConverter", new Common.Resources.Converters.SecondsToShortFormattedStringConverter());

            Style LastBreastUsedCircleIconStyle = new Style(typeof(DalbeTro.Common.CustomControls.FontAwesome.FontAwesomeIconLabel))
            {
                Setters =
                {
                    new Setter() { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.StartAndExpand },
                    new Setter() { Property = View.VerticalOptionsProperty, Value = LayoutOptions.CenterAndExpand },
                    new Setter() { Property = View.MarginProperty, Value = new Thickness(0) },
                    new Setter() { Property = Label.FontSizeProperty, Value = new FontSizeConverter().ConvertFromInvariantString("13")},
                    new Setter() { Property = Common.CustomControls.Base.cLabel.DoNotScaleFontProperty, Value = true},
                    new Setter () { Property = Label.TextProperty, Value = "\uF111" },
                }
            };
            Resources.Add("LastBreastUsedCircleIconStyle", LastBreastUsedCircleIconStyle);

            Style TimeLabelStyle = new Style(typeof(DalbeTro.Common.CustomControls.Base.cLabel))
            {
                Setters =
                {
                    new Setter {Property = Label.FontAttributesProperty, Value = new FontAttributesConverter().ConvertFromInvariantString("Bold") },
                    new Setter {Property = Label.FontSizeProperty, Value = new Xamarin.Forms.Internals.DynamicResource("FontSizeMedium") },
                    new Setter {Property = Label.FontFamilyProperty, Value = new Xamarin.Forms.Internals.DynamicResource("FontFamilyValueRegular") },
                    new Setter {Property = Label.TextColorProperty, Value = new Xamarin.Forms.Internals.DynamicResource("ColorSecondaryStroke") },
                    new Setter {Property = View.MarginProperty, Value = Device.RuntimePlatform == Device.iOS ? new Thickness(0, -2, 0, 15) : Device.RuntimePlatform == Device.Android ? new Thickness(0, -2, 0, 14) : new Thickness(0) }
                }
            };
            Resources.Add("TimeLabelStyle", TimeLabelStyle);


            var sharedResources = new ResourceDictionary();
            sharedResources.SetAndLoadSource(new Uri("/Pages/Base/ActivityHistorySharedResources.xaml;assembly=DalbeTro", UriKind.RelativeOrAbsolute), "Pages/Base/ActivityHistorySharedResources.xaml", typeof(AllFeedingsHistoryPage).Assembly, null);
            Resources.Add(sharedResources);

            Resources.Add("BreastFeeding_Template", new DataTemplate(() =>
            {
                return LoadBreastFeedingTemplate();
            }));

            Resources.Add("BottleFeeding_Template", new DataTemplate(() =>
            {
                return CreateBottleFeedingCell();
            }));

            Resources.Add("SolidFoodFeeding_Template", LoadDataTemplate());

            //add all child view controls to the grid
            var gridForm = new Grid()
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
            };

            HistoryList.ItemTemplate = new AllFeedingsHistoryTemplateSelector()
            {
                BottleFeedingTemplate = (DataTemplate)Resources["BottleFeeding_Template"],
                BreastFeedingTemplate = (DataTemplate)Resources["BreastFeeding_Template"],
                SolidFoodFeedingTemplate = (DataTemplate)Resources["SolidFoodFeeding_Template"]
            };

            HistoryList.StyleId = "HistoryList";
            HistoryList.SetBinding(DalbeTro.Common.CustomControls.Base.cListView.GroupableItemsSourceProperty, new Binding("HistoryList"));
            HistoryList.GroupingDescriptor = new DateToShortWithDayOfWeekDescriptor();
            HistoryList.SetValue(Xamarin.Forms.PlatformConfiguration.iOSSpecific.ListView.GroupHeaderStyleProperty, Xamarin.Forms.PlatformConfiguration.iOSSpecific.GroupHeaderStyle.Grouped);
            HistoryList.SetValue(ListView.HasUnevenRowsProperty, true);
            HistoryList.BackgroundColor = Color.Transparent;
            HistoryList.SetDynamicResource(ListView.SeparatorColorProperty, "ColorSecondaryUnselected");
            HistoryList.SetValue(ListView.SeparatorVisibilityProperty, SeparatorVisibility.Default);
            HistoryList.SetValue(ListView.IsGroupingEnabledProperty, true);
            HistoryList.GroupHeaderTemplate = (DataTemplate)GetTemplateResource("ActivityGroupHeaderTemplate");
            HistoryList.SetBinding(ListView.SelectedItemProperty, new Binding("SelectedHistoryItem", BindingMode.TwoWay, source: thisPage));


            gridForm.Children.Add(HistoryList);

            BusyIndicator.SetValue(ActivityIndicator.VerticalOptionsProperty, LayoutOptions.Center);
            BusyIndicator.SetValue(ActivityIndicator.HorizontalOptionsProperty, LayoutOptions.Center);
            BusyIndicator.SetBinding(ActivityIndicator.IsRunningProperty, new Binding("IsBusy"));
            BusyIndicator.SetBinding(ActivityIndicator.IsVisibleProperty, new Binding("IsBusy"));
            BusyIndicator.SetDynamicResource(ActivityIndicator.ColorProperty, "SelectedChildColor");
            gridForm.Children.Add(BusyIndicator);

            this.Content = gridForm;
        }
    }
}
