/*
 * Holds a fixed list of help questions and answers and narrows it by a free-text term and by
 * selected topic tags for a settings help screen. The constructor builds every item once into
 * _allItems and shows them all under a single results group. PerformSearch swaps in a fresh
 * cancellation source, filters _allItems on a background task, and posts the outcome back through
 * the dispatcher service, where FaqItems, OtherFaqItems, GroupedFaqItems, NoItemsToDisplay and
 * IsBusy are replaced together. Cancelling the previous source means results from an older search
 * are dropped instead of overwriting a newer one. The small types at the end describe an item, a
 * selectable tag with its localized label, and a labelled group of items.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using GalaSoft.MvvmLight.Command;
using FenraVel.Common.Services;
using FenraVel.Contracts.Services.Navigation;
using FenraVel.ViewModels.Base;
using FenraVel.Models.Enums.Setting;
using FenraVel.Resx.Settings.Help;

namespace FenraVel.Common.PCL.ViewModels.Settings.Help
{
    /// <summary>
    /// Searching is started only by SearchCommand or a direct PerformSearch call; changing
    /// SearchTerm or SelectedTags alone does not refresh the results.
    /// </summary>
    public class HelpFaqViewModel : BrimebexViewModelBase
    {
        /// <summary>
        /// The Q29 item's button opens one of these two video addresses, picked by the current OS
        /// when the button is pressed.
        /// </summary>
        const string RemindersVideoUrl_iOS = "https://videos.example/reminders-ios?t=169";
        const string RemindersVideoUrl_Android = "https://videos.example/reminders-android?t=169";

        private string _searchTerm;
        public string SearchTerm
        {
            get { return _searchTerm; }
            set
            {
                // Assigning the same string again returns early, so no PropertyChanged is raised
                // and bound views do not refresh.
                if (value == _searchTerm)
                {
                    return;
                }
                _searchTerm = value;
                RaisePropertyChanged(() => SearchTerm);
            }
        }


        private RelayCommand _searchCommand;
        public RelayCommand SearchCommand
        {
            // Created on first read and cached, so every binding gets the same command instance,
            // which runs PerformSearch.
            get { return _searchCommand ?? (_searchCommand = new RelayCommand(PerformSearch)); }
        }


        private List<FaqTagItem> _availableTags;
        public List<FaqTagItem> AvailableTags
        {
            get
            {
                // Built once on first access, in the order the tag choices are offered; each entry
                // resolves its localized label when it is constructed.
                return _availableTags ?? (_availableTags = new List<FaqTagItem>
                {
                    new FaqTagItem(FaqTagEnum.General),
                    new FaqTagItem(FaqTagEnum.MainPage),
                    new FaqTagItem(FaqTagEnum.ActivitySettings),
                    new FaqTagItem(FaqTagEnum.Sharing),
                    new FaqTagItem(FaqTagEnum.Health),
                    new FaqTagItem(FaqTagEnum.Reminders),
                    new FaqTagItem(FaqTagEnum.MilkBank),
                    new FaqTagItem(FaqTagEnum.Upgrade)
                });
            }
        }


        private ObservableCollection<FaqTagItem> _selectedTags;
        public ObservableCollection<FaqTagItem> SelectedTags
        {
            // Never returns null: a getter read before any assignment creates and keeps an empty
            // collection, so PerformSearch can read Count without a null check.
            get { return _selectedTags ?? (_selectedTags = new ObservableCollection<FaqTagItem>()); }
            set
            {
                // The comparison is by reference, so assigning a collection with the same contents
                // but a new instance still raises PropertyChanged.
                if (value == _selectedTags)
                {
                    return;
                }
                _selectedTags = value;
                RaisePropertyChanged(() => SelectedTags);
            }
        }



        private ObservableCollection<FaqItem> _faqItems;
        public ObservableCollection<FaqItem> FaqItems
        {
            // Replaced with a new collection on each search instead of being edited in place, so
            // listeners see a PropertyChanged rather than item-level change events.
            get { return _faqItems ?? (_faqItems = new ObservableCollection<FaqItem>()); }
            set
            {
                if (value == _faqItems)
                {
                    return;
                }
                _faqItems = value;
                RaisePropertyChanged(() => FaqItems);
            }
        }


        private ObservableCollection<FaqItem> _otherFaqItems;
        public ObservableCollection<FaqItem> OtherFaqItems
        {
            // Filled only when a search with both a term and tags finds items outside the chosen
            // tags; otherwise the existing instance is cleared in place.
            get { return _otherFaqItems ?? (_otherFaqItems = new ObservableCollection<FaqItem>()); }
            set
            {
                if (value == _otherFaqItems)
                {
                    return;
                }
                _otherFaqItems = value;
                RaisePropertyChanged(() => OtherFaqItems);
            }
        }


        private List<FaqItemGroup> _groupedFaqItems;
        public List<FaqItemGroup> GroupedFaqItems
        {
            // Each FaqItemGroup in this list is one section of the results, the first always
            // holding the main matches.
            get { return _groupedFaqItems ?? (_groupedFaqItems = new List<FaqItemGroup>()); }
            set
            {
                if (value == _groupedFaqItems)
                {
                    return;
                }
                _groupedFaqItems = value;
                RaisePropertyChanged(() => GroupedFaqItems);
            }
        }


        private bool _noItemsToDisplay;
        public bool NoItemsToDisplay
        {
            // True only when a search leaves both the main results and the other-areas results
            // empty; it is reset to false as each search starts.
            get { return _noItemsToDisplay; }
            set
            {
                if (value == _noItemsToDisplay)
                {
                    return;
                }
                _noItemsToDisplay = value;
                RaisePropertyChanged(() => NoItemsToDisplay);
            }
        }




        /// <summary>
        /// List of all faq items, even if we don't display them in a search.
        /// </summary>
        private List<FaqItem> _allItems;

        /// <summary>
        /// Cancellation source to cancel previous search async methods.
        /// </summary>
        private CancellationTokenSource _searchCts = new CancellationTokenSource();

        public HelpFaqViewModel(INavigationService navigationService)
            : base(navigationService)
        {
            // Items are built here so the full list is shown before the user has searched at all.
            CreateItems();
        }


        #region Data


            /// <summary>
            /// Builds every item in a fixed order, each with a localized question, answer and one
            /// or more tags; this list is the only source later searches filter, since nothing else
            /// writes _allItems.
            /// </summary>
            private void CreateItems()
            {
                // Construct all FAQ items;
                var allItems = new List<FaqItem>
                {
                    new FaqItem
                    {
                        Question = Locale_Faq_Items.Q1,
                        Answer = Locale_Faq_Items.A1,
                        Tags = new[] { FaqTagEnum.MainPage }
                    },
                    new FaqItem
                    {
                        Question = Locale_Faq_Items.Q2,
                        Answer = Locale_Faq_Items.A2,
                        Tags = new[] { FaqTagEnum.MainPage }
                    },
                    new FaqItem
                    {
                        Question = Locale_Faq_Items.Q3,
                        Answer = Locale_Faq_Items.A3,
                        Tags = new FaqTagEnum[]
                        {
                            FaqTagEnum.General
                        }
                    },
                    new FaqItem
                    {
                        Question = Locale_Faq_Items.Q4,
                        Answer = Locale_Faq_Items.A4,
                        Tags = new[] { FaqTagEnum.MainPage }
                    },
                    new FaqItem
                    {
                        Question = Locale_Faq_Items.Q5,
                        Answer = Locale_Faq_Items.A5,
                        Tags = new[] { FaqTagEnum.MainPage }
                    },
                    new FaqItem
                    {
                        Question = Locale_Faq_Items.Q6,
                        Answer = Locale_Faq_Items.A6,
                        Tags = new[] { FaqTagEnum.MainPage }
                    },
                    new FaqItem
                    {
                        Question = Locale_Faq_Items.Q7,
                        Answer = Locale_Faq_Items.A7,
                        Tags = new[] { FaqTagEnum.General, FaqTagEnum.MainPage }
                    },
                    new FaqItem
                    {
                        Question = Locale_Faq_Items.Q8,
                        Answer = Locale_Faq_Items.A8,
                        Tags = new[] { FaqTagEnum.General, FaqTagEnum.MainPage }
                    },
                    new FaqItem
                    {
                        Question = Locale_Faq_Items.Q9,
                        Answer = Locale_Faq_Items.A9,
                        Tags = new FaqTagEnum[]
                        {
                            FaqTagEnum.General
                        }
                    },
                    new FaqItem
                    {
                        Question = Locale_Faq_Items.Q10,
                        Answer = Locale_Faq_Items.A10,
                        Tags = new FaqTagEnum[]
                        {
                            FaqTagEnum.General
                        }
                    },
                    new FaqItem
                    {
                        Question = Locale_Faq_Items.Q11,
                        Answer = Locale_Faq_Items.A11,
                        Tags = new FaqTagEnum[]
                        {
                            FaqTagEnum.General
                        }
                    },
                    new FaqItem
                    {
                        Question = Locale_Faq_Items.Q12,
                        Answer = Locale_Faq_Items.A12,
                        Tags = new []{ FaqTagEnum.Sharing }
                    },
                    new FaqItem
                    {
                        Question = Locale_Faq_Items.Q13,
                        Answer = Locale_Faq_Items.A13,
                        Tags = new[] { FaqTagEnum.Reminders }
                    },
                    new FaqItem
                    {
                        Question = Locale_Faq_Items.Q14,
                        Answer = Locale_Faq_Items.A14,
                        Tags = new FaqTagEnum[]
                        {
                            FaqTagEnum.General
                        }
                    },
                    new FaqItem
                    {
                        Question = Locale_Faq_Items.Q15,
                        Answer = Locale_Faq_Items.A15,
                        Tags = new[] { FaqTagEnum.BreastFeeding }
                    },
                    new FaqItem
                    {
                        Question = Locale_Faq_Items.Q16,
                        Answer = Locale_Faq_Items.A16,
                        Tags = new[] { FaqTagEnum.BreastFeeding }
                    },
                    new FaqItem
                    {
                        Question = Locale_Faq_Items.Q17,
                        Answer = Locale_Faq_Items.A17,
                        Tags = new[] { FaqTagEnum.Upgrade }
                    },
                    new FaqItem
                    {
                        Question = Locale_Faq_Items.Q18,
                        Answer = Locale_Faq_Items.A18,
                        Tags = new[] { FaqTagEnum.MainPage }
                    },
                    new FaqItem
                    {
                        Question = Locale_Faq_Items.Q19,
                        Answer = Locale_Faq_Items.A19,
                        Tags = new[] { FaqTagEnum.Upgrade }
                    },
                    new FaqItem
                    {
                        Question = Locale_Faq_Items.Q20,
                        Answer = Locale_Faq_Items.A20,
                        Tags = new[] { FaqTagEnum.Upgrade }
                    },
                    new FaqItem
                    {
                        Question = Locale_Faq_Items.Q21,
                        Answer = Locale_Faq_Items.A21,
                        Tags = new[] { FaqTagEnum.Upgrade }
                    },
                    new FaqItem
                    {
                        Question = Locale_Faq_Items.Q22,
                        Answer = Locale_Faq_Items.A22,
                        Tags = new[] { FaqTagEnum.MilkBank }
                    },
                    new FaqItem
                    {
                        Question = Locale_Faq_Items.Q23,
                        Answer = Locale_Faq_Items.A23,
                        Tags = new[] { FaqTagEnum.MainPage }
                    },
                    new FaqItem
                    {
                        Question = Locale_Faq_Items.Q24,
                        Answer = Locale_Faq_Items.A24,
                        Tags = new[] { FaqTagEnum.Health }
                    },
                    new FaqItem
                    {
                        Question = Locale_Faq_Items.Q25,
                        Answer = Locale_Faq_Items.A25,
                        Tags = new[] { FaqTagEnum.ActivitySettings, FaqTagEnum.General }
                    },
                    new FaqItem
                    {
                        Question = Locale_Faq_Items.Q26,
                        Answer = Locale_Faq_Items.A26,
                        Tags = new FaqTagEnum[]
                        {
                            FaqTagEnum.General
                        }
                    },
                    new FaqItem
                    {
                        Question = Locale_Faq_Items.Q27,
                        Answer = Locale_Faq_Items.A27,
                        Tags = new[] { FaqTagEnum.MainPage }
                    },
                    new FaqItem
                    {
                        Question = Locale_Faq_Items.Q28,
                        Answer = Locale_Faq_Items.A28,
                        Tags = new[] { FaqTagEnum.Health }
                    },
                    new FaqItem
                    {
                        Question = Locale_Faq_Items.Q29,
                        Answer = Locale_Faq_Items.A29,
                        Tags = new[] { FaqTagEnum.Reminders },
                        ShowButton = true,
                        ButtonText = Locale_Faq_Items.Q29_ButtonLabel,
                        ButtonCommand = new RelayCommand(() =>
                        {
                            // The OS is checked when the command executes, not when the item is
                            // created, so the address always matches the running platform.
                            GlobalServices.DeviceInfoService.NavigateToUrl(GlobalSettings.OS == OSEnum.iOS
                                ? RemindersVideoUrl_iOS
                                : RemindersVideoUrl_Android);
                        })
                    },
                    new FaqItem
                    {
                        Question = Locale_Faq_Items.Q30,
                        Answer = Locale_Faq_Items.A30,
                        Tags = new[] { FaqTagEnum.Reminders }
                    },
                    new FaqItem
                    {
                        Question = Locale_Faq_Items.Q31,
                        Answer = Locale_Faq_Items.A31,
                        Tags = new FaqTagEnum[]
                        {
                            FaqTagEnum.General
                        }
                    }
                };


                // Add platform related FAQ items
                if (GlobalSettings.OS == OSEnum.iOS)
                {
                    // Appended after the shared items, so on iOS it is always the last entry in
                    // the list.
                    allItems.Add(new FaqItem
                    {
                        Question = Locale_Faq_Items.Q1_iOS,
                        Answer = Locale_Faq_Items.A1_iOS,
                        Tags = new FaqTagEnum[]
                        {
                            FaqTagEnum.General
                        }
                    });
                }



                // FaqItems and GroupedFaqItems receive copies of the list, so the views start out
                // showing all items under the main results label without sharing _allItems itself.
                _allItems = allItems;
                FaqItems = new ObservableCollection<FaqItem>(_allItems);
                GroupedFaqItems = new List<FaqItemGroup>
                {
                    new FaqItemGroup(Locale_Help_Faq.Results_Label, allItems)
                };
            }
        #endregion


        /// <summary>
        /// Returns right away; the filtering runs on a background task that is not awaited, and its
        /// results arrive later through the dispatcher.
        /// </summary>
        public void PerformSearch()
        {
            // kill any previous running searches
            var cts = Interlocked.Exchange(ref _searchCts, new CancellationTokenSource());
            // Exchange installs the new source and returns the old one in one step, and cancelling
            // that old source makes any earlier task stop at its next token check, so two
            // overlapping searches never both apply results.
            cts.Cancel();

            // initialize async faq search
            var token = _searchCts.Token;

            NoItemsToDisplay = false;
            // IsBusy is cleared only by the dispatcher callback of the search that was not
            // cancelled, so a superseded search leaves it set for the newest one to clear.
            IsBusy = true;



            Task.Run(async () =>
            {
                // A second PerformSearch call made before this task starts causes it to exit
                // without doing any filtering.
                if (token.IsCancellationRequested)
                {
                    return;
                }



                // clone the search term string to avoid concurrency issues
                string searchTerm = SearchTerm;
                // A null, empty or whitespace-only term counts as no term, and then no text
                // filtering is done at all.
                bool hasSearchTerm = !string.IsNullOrWhiteSpace(searchTerm);


                // Matching is a case-insensitive substring test in the current culture against the
                // question or the answer; for example the term "rem" matches an answer containing
                // "Reminders". With no term, matchingItems is _allItems itself rather than a copy.
                var matchingItems = hasSearchTerm
                    ? _allItems.Where(i => i.Question.IndexOf(searchTerm, StringComparison.CurrentCultureIgnoreCase) >= 0
                        || i.Answer.IndexOf(searchTerm, StringComparison.CurrentCultureIgnoreCase) >= 0).ToList()
                    : _allItems;


                List<FaqItem> otherItems = null;
                // With no tags selected, the tag filter and the other-areas group are both
                // skipped, so the results are just the text matches.
                var hasSearchTags = SelectedTags.Count > 0;


                if (hasSearchTags)
                {
                    // add a group for items which match the text search, but none of the selected tags
                    if (hasSearchTerm)
                    {
                        // Computed before the tag filter below replaces matchingItems, because it
                        // needs the full text-match set. For example, with Health selected and
                        // five text matches of which two carry Health, these are the other three.
                        otherItems = matchingItems
                            .Where(i => !SelectedTags.Any(t => i.Tags.Contains(t.Tag)))
                            .ToList();
                    }


                    // filter out items which do not match the selected tag
                    matchingItems = matchingItems
                        .Where(i => SelectedTags.Any(t => i.Tags.Contains(t.Tag)))
                        .ToList();
                }



                var filteredFaqItems = matchingItems;



                var groupedItems = new List<FaqItemGroup>
                {
                    new FaqItemGroup(
                        Locale_Help_Faq.Results_Label, 
                        filteredFaqItems)
                };


                // otherItems is non-null only when both a term and tags were given; in that case
                // the second group is added even when it is empty.
                if (otherItems != null)
                {
                    // add a group for items which match the text search, but none of the selected tags
                    groupedItems.Add(new FaqItemGroup(
                        Locale_Help_Faq.Results_InOtherAreas_Label,
                        otherItems));
                }


                await GlobalServices.DispatcherService.BeginInvoke(() =>
                {
                    // Checked again on the UI thread, because a newer search may have started
                    // while this one was filtering; only the latest search updates the bound
                    // properties.
                    if (token.IsCancellationRequested)
                    {
                        return;
                    }


                    // A null otherItems makes the lifted comparison false, so no tag search counts
                    // as having no other items.
                    bool hasOtherItems = otherItems?.Count > 0;

                    // For example, zero main results with three other-area results still shows
                    // items, so NoItemsToDisplay stays false.
                    NoItemsToDisplay = filteredFaqItems.Count == 0 && !hasOtherItems;

                    FaqItems = new ObservableCollection<FaqItem>(filteredFaqItems);

                    if (hasOtherItems)
                    {
                        OtherFaqItems = new ObservableCollection<FaqItem>(otherItems);
                    }
                    else
                    {
                        // Clearing instead of replacing keeps the same collection instance, so
                        // bindings are notified through collection events rather than a property
                        // change.
                        OtherFaqItems.Clear();
                    }

                    // Assigned after FaqItems and OtherFaqItems so that all three bound properties
                    // reflect this search by the time IsBusy is turned off.
                    GroupedFaqItems = groupedItems;

                    IsBusy = false;
                });
            });
        }
    }


    /// <summary>
    /// Pairs a tag value with its localized label, fixed at construction, for display in the tag
    /// picker and for matching in PerformSearch.
    /// </summary>
    public class FaqTagItem
    {
        public FaqTagEnum Tag { get; }
        public string TagLabel { get; }
        public FaqTagItem(FaqTagEnum tag)
        {
            Tag = tag;
            TagLabel = FaqTagEnumToString(tag);
        }

        /// <summary>
        /// Every enum member has its own label; any value outside the listed cases, such as a cast
        /// integer, yields the literal "Unknown".
        /// </summary>
        public string FaqTagEnumToString(FaqTagEnum method)
        {
            switch (method)
            {
                case FaqTagEnum.General:
                    return Locale_Faq_Items.Tag_General;
                case FaqTagEnum.BreastFeeding:
                    return Locale_Faq_Items.Tag_BreastFeeding;
                case FaqTagEnum.Sharing:
                    return Locale_Faq_Items.Tag_Sharing;
                case FaqTagEnum.MainPage:
                    return Locale_Faq_Items.Tag_MainPage;
                case FaqTagEnum.ActivitySettings:
                    return Locale_Faq_Items.Tag_ActivitySettings;
                case FaqTagEnum.Health:
                    return Locale_Faq_Items.Tag_Health;
                case FaqTagEnum.Upgrade:
                    return Locale_Faq_Items.Tag_Upgrade;
                case FaqTagEnum.Reminders:
                    return Locale_Faq_Items.Tag_Reminders;
                case FaqTagEnum.MilkBank:
                    return Locale_Faq_Items.Tag_MilkBank;
                default:
                    return "Unknown";
            }
        }
    }

    /// <summary>
    /// Question and Answer are what the text search reads; Tags drives the tag filter; the button
    /// properties are set only for items that offer an extra action.
    /// </summary>
    public class FaqItem
    {
        public string Question { get; set; }
        public string Answer { get; set; }
        public FaqTagEnum[] Tags { get; set; }

        public bool ShowButton { get; set; }
        public string ButtonText { get; set; }
        public RelayCommand ButtonCommand { get; set; }
    }


    /// <summary>
    /// Only General is given an explicit value; the rest follow in declaration order from 1 to 8,
    /// so inserting a member shifts the values of those after it.
    /// </summary>
    public enum FaqTagEnum
    {
        General = 0,

        BreastFeeding,

        Sharing,

        MainPage,

        ActivitySettings,

        Health,

        Upgrade,

        Reminders,

        MilkBank
    }

    /// <summary>
    /// Being a List of items with a label lets a grouped list view take each group directly as a
    /// section with its header.
    /// </summary>
    public class FaqItemGroup : List<FaqItem>
    {
        public string GroupLabel { get; }

        /// <summary>
        /// The base List constructor copies the items, so later changes to the passed list do not
        /// show up in the group; a null list makes that constructor throw ArgumentNullException.
        /// </summary>
        public FaqItemGroup(string groupLabel, List<FaqItem> faqItems)
            : base(faqItems)
        {
            GroupLabel = groupLabel;
        }
    }
}
