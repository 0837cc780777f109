/*
 * Holds an editable copy of one breast-feeding interval whose start, stop and length stay tied
 * together, and writes it back to the model. Setting Started moves Stopped to Started plus Length.
 * Setting Stopped moves Started back by Length. Changing Length alone moves neither. When the
 * interval is built with a parent view model, start or stop edits also call the parent's
 * RefreshStartAndEndTime so it can update its overall times. UpdateExistingInterval and
 * CreateBreastFeedingInterval copy the fields back onto a model object.
 */
using System;
using System.Collections.ObjectModel;
using GalaSoft.MvvmLight;
using FenraVel.Common.Helpers;
using FenraVel.Models.DailyActivity;
using FenraVel.Models.Enums;

namespace FenraVel.Common.PCL.ViewModels.DailyActivity.Parts
{
    public class BreastFeedingIntervalForEdit : ObservableObject
    {
        private Guid _id;
        private BreastEnum _breastSide;
        private DateTime _started;
        private DateTime _stopped;
        private ObservableCollection<string> _stoppedForReasons;
        private TimeSpan _length;
        
        /// <summary>
        /// Assigned only by the model-based constructor, so intervals built by the other two
        /// constructors have no parent and their time edits notify nobody.
        /// </summary>
        public EditBreastFeedingIntervalsViewModel ViewModel { get; }

        public BreastFeedingIntervalForEdit()
        {
            _id = Guid.NewGuid();
        }

        public BreastFeedingIntervalForEdit(BreastFeedingIntervalForEdit source)
        {
            _id = source.Id;
            _breastSide = source.BreastSide;
            _started = source.Started;
            _stopped = source.Stopped;
            _length = source.Length;
            // The reasons are copied into a new collection, so editing this copy's list leaves the
            // source's list unchanged.
            _stoppedForReasons = source.StoppedForReasons.ToObservableCollection();
        }

        public BreastFeedingIntervalForEdit(BreastFeedingInterval source, EditBreastFeedingIntervalsViewModel viewModel)
        {
            ViewModel = viewModel;
            _id = source.Id;
            _breastSide = source.BreastSide;
            _started = source.Started;
            // Reading .Value requires the model interval to have a stop time; a null Stopped
            // throws InvalidOperationException here.
            _stopped = source.Stopped.Value;
            _length = source.Length;
            _stoppedForReasons = source.StoppedForReasons.ToObservableCollection();
        }
        
        public Guid Id
        {
            get { return _id; }
            set
            {
                if (value == _id) return;
                _id = value;
                RaisePropertyChanged();
            }
        }

        public BreastEnum BreastSide
        {
            get { return _breastSide; }
            set
            {
                if (value == _breastSide) return;
                _breastSide = value;
                RaisePropertyChanged();
            }
        }

        public DateTime Started
        {
            get { return _started; }
            set
            {
                if (value == _started) return;
                _started = value;
                // Stopped is recomputed before any notification, so bindings see a consistent
                // pair. For example, Started 10:00 with Length 15 min gives Stopped 10:15.
                RefreshStoppedTimeFromStartAndLength();
                RaisePropertyChanged();
                ViewModel?.RefreshStartAndEndTime();
            }
        }

        public DateTime Stopped
        {
            get { return _stopped; }
            set
            {
                if (value == _stopped) return;
                _stopped = value;
                // Keeps Length fixed and shifts the start; for example, Stopped 10:20 with Length
                // 15 min gives Started 10:05. The field is written directly, so Started's setter
                // and its stop recalculation do not run, and Started's change is raised by hand
                // below.
                _started = _stopped.Add(-Length);
                RaisePropertyChanged();
                RaisePropertyChanged(nameof(Started));
                ViewModel?.RefreshStartAndEndTime();
            }
        }

        public ObservableCollection<string> StoppedForReasons
        {
            // The collection is created on first read, so callers never get null.
            get { return _stoppedForReasons ?? (_stoppedForReasons = new ObservableCollection<string>()); }
            set
            {
                if (value == _stoppedForReasons) return;
                _stoppedForReasons = value;
                RaisePropertyChanged();
            }
        }

        public TimeSpan Length
        {
            get { return _length; }
            set
            {
                // Changing Length does not move Stopped; code such as the split step calls
                // RefreshStoppedTimeFromStartAndLength afterwards.
                if (value == _length) return;
                _length = value;
                RaisePropertyChanged();
            }
        }

        public void UpdateExistingInterval(BreastFeedingInterval interval)
        {
            // Length is not written to the model; only the fields below are copied.
            interval.Id = Id;
            interval.BreastSide = BreastSide;
            interval.Started = Started;
            interval.Stopped = Stopped;
            interval.StoppedForReasons = StoppedForReasons.ToObservableCollection();
        }

        public BreastFeedingInterval CreateBreastFeedingInterval()
        {
            BreastFeedingInterval interval = new BreastFeedingInterval();
            UpdateExistingInterval(interval);
            return interval;
        }

        /// <summary>
        /// Public so that code changing Length can realign Stopped. It raises only Stopped's change
        /// and does not call the parent view model.
        /// </summary>
        public void RefreshStoppedTimeFromStartAndLength()
        {
            _stopped = _started.Add(Length);
            RaisePropertyChanged(nameof(Stopped));
        }
    }
}
