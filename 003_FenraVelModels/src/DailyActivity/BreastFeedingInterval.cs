/*
 * Records one breast-feeding interval: the side, a start time, an optional stop time and the
 * reasons for stopping, all serialized as data members. Each setter returns early on an equal
 * value. Started and Stopped also announce Length and ShowLength, which have no fields and are
 * computed from those two times. While Stopped is null the interval counts as open, with zero
 * length and ShowLength false.
 */
using FenraVel.Models.Base;
using FenraVel.Models.Enums;
using FenraVel.Resx.Shared;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.Serialization;
using FenraVel.Resx.ModelValidation.DailyActivity;
using FenraVel.Resx.ModelValidation.Shared;

namespace FenraVel.Models.DailyActivity
{
    [DataContract(Name = "BreastFeedingInterval", Namespace = "http://FenraVel.Me/FenraVel")]
    public class BreastFeedingInterval : CustomModelBase
    {
		private Guid _id;
		[DataMember]
		public Guid Id
		{
			get { return _id; }
			set
			{
				if (_id == value) return;
				_id = value;
				RaisePropertyChanged("Id");
			}
		}

		private BreastEnum _breastSide;
		[DataMember]
		public BreastEnum BreastSide
		{
			get { return _breastSide; }
			set
			{
				if (value == _breastSide) return;
				_breastSide = value;
				RaisePropertyChanged("BreastSide");
			}
		}

		private DateTime _started;
		[DataMember]
		public DateTime Started
		{
			get { return _started; }
			set
			{
				if (value == _started) return;
				_started = value;
				RaisePropertyChanged("Started");
				RaisePropertyChangedForLengthProperties();
			}
		}

		private DateTime? _stopped;
		[DataMember]
		public DateTime? Stopped
		{
			get { return _stopped; }
			set
			{
				if (value == _stopped) return;
				_stopped = value;
				RaisePropertyChanged("Stopped");
				RaisePropertyChangedForLengthProperties();
			}
		}

		private ObservableCollection<string> _stoppedForReasons;
		[DataMember]
		public ObservableCollection<string> StoppedForReasons
		{
			// The list is created on first read, so this getter never returns null, even if the
			// field was left unset or the setter was given null.
			get { return _stoppedForReasons ?? (_stoppedForReasons = new ObservableCollection<string>()); }
			set 
			{
				if (value == _stoppedForReasons) return;
				_stoppedForReasons = value;
				RaisePropertyChanged("StoppedForReasons");
			}
		}

		public TimeSpan Length
		{
			get
			{
				// Example: a start of 10:00 and a stop of 10:25 give 25 minutes. A stop earlier
				// than the start yields a negative span.
				if (this.Stopped != null) return this.Stopped.Value - this.Started;
				return TimeSpan.Zero;
			}
		}

		public bool ShowLength
		{
			get { return this.Stopped != null; }
		}

		private void RaisePropertyChangedForLengthProperties()
		{
			RaisePropertyChanged("Length");
			RaisePropertyChanged("ShowLength");
		}

		public override string ToString()
		{
			// The reasons are joined with a pipe, and a null Stopped formats as empty text.
			return string.Format("{0} - {1} - {2} {3}", this.BreastSide, this.Started, this.Stopped, string.Join("|", this.StoppedForReasons));
		}
    }
}
