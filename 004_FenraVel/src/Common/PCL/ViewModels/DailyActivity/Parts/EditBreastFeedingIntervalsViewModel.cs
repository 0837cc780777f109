using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using FenraVel.Common.Helpers;
using FenraVel.Common.PCL.ViewModels.Messages;
using FenraVel.Common.PCL.ViewModels.ReferenceData.DailyActivities;
using FenraVel.Models.DailyActivity;
using FenraVel.ViewModels.Base;
using FenraVel.ViewModels.DailyActivity;

namespace FenraVel.Common.PCL.ViewModels.DailyActivity.Parts
{
    /// <summary>
    /// Edits the intervals of one breast-feeding session on copies; the split and merge screens
    /// report their results by message, and saving writes the copies back to the session.
    /// </summary>
    public class EditBreastFeedingIntervalsViewModel : BrimebexViewModelBase
    {
        private readonly BreastFeedingViewModel _breastFeedingViewModel;
        private BreastFeeding _breastFeeding;
        private ObservableCollection<BreastFeedingIntervalForEdit> _intervals;
        private DateTime _startTime;
        private DateTime _endTime;
        private RelayCommand _saveIntervalsCommand;

        public BreastFeedingStopReasonViewModel StopReasons { get; }

        public EditBreastFeedingIntervalsViewModel(BreastFeedingViewModel breastFeedingViewModel, BreastFeedingStopReasonViewModel stopReasons) : base(breastFeedingViewModel.NavigationService)
        {
            _breastFeedingViewModel = breastFeedingViewModel;
            StopReasons = stopReasons;

            Messenger.Default.Register<BreastFeedingSplitIntervalCompleteMessage>(this, m => ApplySplit(m.Intervals));
            Messenger.Default.Register<BreastFeedingMergeIntervalCompleteMessage>(this, m => ApplyMerge(m.IntervalToMergeInto, m.IntervalToMergeFrom));
        }

        public ObservableCollection<BreastFeedingIntervalForEdit> Intervals
        {
            get { return _intervals ?? (_intervals = new ObservableCollection<BreastFeedingIntervalForEdit>()); }
            set
            {
                if (value == _intervals) return;
                _intervals = value;
                RaisePropertyChanged();
            }
        }

        public DateTime StartTime
        {
            get { return _startTime; }
            set
            {
                if (value == _startTime) return;
                _startTime = value;
                RaisePropertyChanged();
            }
        }

        public DateTime EndTime
        {
            get { return _endTime; }
            set
            {
                if (value == _endTime) return;
                _endTime = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Takes editable copies of the session's intervals, in start order.
        /// </summary>
        public void PrepData(BreastFeeding breastFeeding)
        {
            _breastFeeding = breastFeeding;
            Intervals = breastFeeding.Intervals.OrderBy(i => i.Started).Select(i => new BreastFeedingIntervalForEdit(i, this)).ToObservableCollection();
            RefreshStartAndEndTime();
        }

        /// <summary>
        /// The session runs from the earliest start to the latest stop of its intervals.
        /// </summary>
        public void RefreshStartAndEndTime()
        {
            if (Intervals.Count == 0) return;

            StartTime = Intervals.Min(i => i.Started);
            EndTime = Intervals.Max(i => i.Stopped);
        }

        /// <summary>
        /// The split screen sends pairs (the first part keeps the Id of the interval split); the
        /// last pair is the split chosen. The first part takes the place of the interval split and
        /// the second follows it.
        /// </summary>
        public void ApplySplit(ObservableCollection<BreastFeedingIntervalForEdit> splitIntervals)
        {
            if (splitIntervals == null || splitIntervals.Count < 2) return;

            var pair = splitIntervals.Skip(splitIntervals.Count - 2).ToList();
            var original = Intervals.FirstOrDefault(i => i.Id == pair[0].Id);
            var index = original == null ? Intervals.Count : Intervals.IndexOf(original);
            if (original != null) Intervals.Remove(original);

            foreach (var interval in pair)
            {
                Intervals.Insert(index++, new BreastFeedingIntervalForEdit(interval));
            }

            RefreshStartAndEndTime();
        }

        /// <summary>
        /// The merged interval keeps its own start and grows by the length of the other, which is
        /// removed; the stop reasons of both are kept.
        /// </summary>
        public void ApplyMerge(BreastFeedingIntervalForEdit intoInterval, BreastFeedingIntervalForEdit fromInterval)
        {
            var into = Intervals.FirstOrDefault(i => i.Id == intoInterval.Id);
            var from = Intervals.FirstOrDefault(i => i.Id == fromInterval.Id);
            if (into == null || from == null || into == from) return;

            into.Length = into.Length + from.Length;
            into.RefreshStoppedTimeFromStartAndLength();
            foreach (var reason in from.StoppedForReasons.Where(r => !into.StoppedForReasons.Contains(r)).ToList())
            {
                into.StoppedForReasons.Add(reason);
            }

            Intervals.Remove(from);
            RefreshStartAndEndTime();
        }

        /// <summary>
        /// The split screen for one of the intervals; its result comes back by message.
        /// </summary>
        public BreastFeedingSplitIntervalViewModel CreateSplitIntervalViewModel(BreastFeedingIntervalForEdit interval)
        {
            return new BreastFeedingSplitIntervalViewModel(_navigationService, interval, StopReasons);
        }

        /// <summary>
        /// The merge screen for one of the intervals, offering the other intervals of the same
        /// side; its result comes back by message.
        /// </summary>
        public BreastFeedingMergeIntervalViewModel CreateMergeIntervalViewModel(BreastFeedingIntervalForEdit interval)
        {
            var others = Intervals.Where(i => i.Id != interval.Id && i.BreastSide == interval.BreastSide).ToList();
            return new BreastFeedingMergeIntervalViewModel(_navigationService, interval, others);
        }

        public RelayCommand SaveIntervalsCommand => _saveIntervalsCommand ?? (_saveIntervalsCommand = new RelayCommand(async () => await SaveIntervals()));

        /// <summary>
        /// Writes the edited intervals back to the session: existing ones are updated, new ones
        /// added and removed ones dropped; then the session's times follow its intervals.
        /// </summary>
        public async Task SaveIntervals()
        {
            foreach (var removed in _breastFeeding.Intervals.Where(i => Intervals.All(e => e.Id != i.Id)).ToList())
            {
                _breastFeeding.Intervals.Remove(removed);
            }

            foreach (var edited in Intervals)
            {
                var existing = _breastFeeding.Intervals.FirstOrDefault(i => i.Id == edited.Id);
                if (existing != null)
                    edited.UpdateExistingInterval(existing);
                else
                    _breastFeeding.Intervals.Add(edited.CreateBreastFeedingInterval());
            }

            _breastFeeding.RefreshStartAndEndTimeFromIntervals();

            await _navigationService.GoBack();
        }
    }
}
