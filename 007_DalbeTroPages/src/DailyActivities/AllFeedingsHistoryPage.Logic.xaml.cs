using System;
using DalbeTro.Common.CustomControls.Base;
using FenraVel.ViewModels.Base;
using Xamarin.Forms;

namespace DalbeTro.Pages.DailyActivities
{
    /// <summary>
    /// The page's own half (the first commit holds its hand-written InitializeComponent and its three
    /// feeding rows): the named elements, the constructor, the bottle content and interruption rows its feeding rows ask for, and the history load while it shows.
    /// </summary>
    public partial class AllFeedingsHistoryPage : cBasePage
    {
        private AllFeedingsHistoryPage thisPage;
        private cListView HistoryList;
        private ActivityIndicator BusyIndicator;

        private ActivityHistoryItem _selectedHistoryItem;

        public AllFeedingsHistoryPage()
        {
            InitializeComponent();
        }

        private static AppViewModelLocator Locator => App.Locator;

        public ActivityHistoryItem SelectedHistoryItem
        {
            get { return _selectedHistoryItem; }
            set
            {
                _selectedHistoryItem = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// One bottle content row: its amount and contents, under the 1:2 amount and contents headers.
        /// </summary>
        private View CreateContentItemView()
        {
            var row = new Grid
            {
                ColumnSpacing = 7,
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) }
                }
            };
            var amount = new cLabel();
            amount.SetBinding(Label.TextProperty, "Amount");
            row.Children.Add(amount);
            var contents = new cLabel();
            contents.SetBinding(Label.TextProperty, "Contents");
            Grid.SetColumn(contents, 1);
            row.Children.Add(contents);
            return row;
        }

        /// <summary>
        /// One row of the interruptions summary, as the breast-feeding page shows it.
        /// </summary>
        private object LoadInterruptionTemplate() =>
            BreastFeedingPage.CreateInterruptionSummaryItemView((IValueConverter)GetTemplateResource("TimeSpanToShortFormattedStringConverter"));

        protected override void OnAppearing()
        {
            base.OnAppearing();
            Locator.AllFeedingsHistoryViewModel.LoadHistory(DateTime.MinValue, DateTime.MaxValue);
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            Locator.AllFeedingsHistoryViewModel.StopLoadingHistory();
        }
    }
}
