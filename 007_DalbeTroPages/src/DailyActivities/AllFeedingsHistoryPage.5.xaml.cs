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
        /// One row of the interruptions summary: the count, the reason and the total paused length,
        /// in the columns of the summary header above it.
        /// </summary>
        private object LoadInterruptionTemplate()
        {
            var row = new Grid
            {
                ColumnSpacing = 0,
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(19) },
                    new ColumnDefinition { Width = new GridLength(75) },
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Star }
                }
            };
            var count = new cLabel();
            count.SetBinding(Label.TextProperty, "Count");
            row.Children.Add(count);
            var reason = new cLabel();
            reason.SetBinding(Label.TextProperty, "Reason");
            Grid.SetColumn(reason, 1);
            Grid.SetColumnSpan(reason, 2);
            row.Children.Add(reason);
            var length = new cLabel();
            length.SetBinding(Label.TextProperty, new Binding("TotalLength", converter: (IValueConverter)GetTemplateResource("TimeSpanToShortFormattedStringConverter")));
            Grid.SetColumn(length, 3);
            Grid.SetColumnSpan(length, 2);
            row.Children.Add(length);
            return row;
        }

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
