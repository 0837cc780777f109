/*
 * Models a sleep session that starts at the inherited OccurredDate and ends at EndedAt. Its
 * interruptions are subtracted from the length, and it lists the field names used for export. The
 * EndedAt setter keeps only the time of day and places it on OccurredDate's day or the next one,
 * and PropertyChangedFinished re-anchors it when OccurredDate changes. Interruptions are edited in
 * a round trip: PrepInterruptionsForEditList fills InterruptionsForEdit with copies.
 * UpdateInterruptionsFromEditList then trims seconds, replaces Interruptions with the non-empty
 * edited items and announces the totals.
 */
using FenraVel.Contracts.Enums;
using FenraVel.Contracts.Models;
using FenraVel.Models.Base;
using FenraVel.Models.Enums;
using FenraVel.Resx.ModelValidation.DailyActivity;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.Serialization;

namespace FenraVel.Models.DailyActivity
{
    [DataContract(Name = "Sleeping", Namespace = "http://FenraVel.Me/FenraVel")]
    public class Sleeping : BaseChildActivity, IExportable
    {
		// the official END time for the sleep session
		private DateTime _endedAt;
		[DataMember]
		public DateTime EndedAt
		{
			get { return _endedAt; }
			set
			{
                if (_endedAt == value) return;

                // Only the incoming time of day is kept. Example: with OccurredDate at 21:00 on
                // day D, a value of 06:30 gives 06:30 on D. That is earlier than the start, so the
                // next step moves it to 06:30 on D+1.
                DateTime newEnd = this.OccurredDate.Date.AddSeconds(value.TimeOfDay.TotalSeconds);

                if (newEnd < this.OccurredDate)
                    newEnd = newEnd.AddDays(1);

                // Checked again because the anchored result can equal the stored end even when the
                // raw value differed, such as the same time on another date. In that case nothing
                // is raised.
                if (_endedAt == newEnd) return;

                _endedAt = newEnd;
				RaisePropertyChanged("EndedAt");
			}
		}

		private SleepTypeEnum _sleepType;
		[DataMember]
		public SleepTypeEnum SleepType
		{
			get { return _sleepType; }
			set
			{
				if (_sleepType == value) return;
				_sleepType = value;
				RaisePropertyChanged("SleepType");
			}
		}

		public int SessionLengthInSeconds
		{
			// The cast truncates the whole-session seconds to an int before the interruption
			// seconds are subtracted.
			get { return (int)(this.EndedAt - this.OccurredDate).TotalSeconds - this.TotalInterruptionsInSeconds; }
		}

		public int TotalInterruptionsInSeconds
		{
			get
			{
				if (this.Interruptions == null || this.Interruptions.Count == 0)
					return 0;

				// Only interruptions with both ends set are counted. An end before its begin adds
				// negative seconds, and the summed double is truncated to int.
				return (int)this.Interruptions
					.Where(i => i.Ended != null && i.Began != null)
					.Select(i => (i.Ended.Value - i.Began.Value).TotalSeconds)
                    .Sum();
			}
		}

		private ObservableCollection<SleepingInterruption> _interruptions;
		[DataMember]
		public ObservableCollection<SleepingInterruption> Interruptions
		{
			// The list is created on first read, so callers and the totals never get null from
			// this getter.
			get { return _interruptions ?? (_interruptions = new ObservableCollection<SleepingInterruption>()); }
			set
			{
				if (_interruptions == value) return;
				_interruptions = value;
				RaisePropertyChanged("Interruptions");
			}
		}

		private string _comment;
		[DataMember]
		public string Comment
		{
			get { return _comment; }
			set
			{
				if (_comment == value) return;
				_comment = value;
				RaisePropertyChanged("Comment");
			}
		}

		/// <summary>
		/// This is the working copy for the edit round trip. It has no DataMember, so it is not
		/// serialized. It stays null until PrepInterruptionsForEditList runs, which
		/// UpdateInterruptionsFromEditList depends on.
		/// </summary>
		private ObservableCollection<SleepingInterruption> _interruptionsForEdit;
		//NOT FOR SERIALIZATION
		public ObservableCollection<SleepingInterruption> InterruptionsForEdit
		{
			get { return _interruptionsForEdit; }
			set
			{
				if (_interruptionsForEdit == value) return;
				_interruptionsForEdit = value;
				RaisePropertyChanged("InterruptionsForEdit");
			}
		}

		public void PrepInterruptionsForEditList()
		{
			// A fresh collection replaces any earlier edit list. Each item is a copy with its own
			// Reasons, so edits leave the live interruptions alone until
			// UpdateInterruptionsFromEditList.
			this.InterruptionsForEdit = new ObservableCollection<SleepingInterruption>();
			foreach (var item in this.Interruptions)
			{
				SleepingInterruption copy = new SleepingInterruption();
				copy.CopyFrom(item);
				this.InterruptionsForEdit.Add(copy);
			}
		}

		public void UpdateInterruptionsFromEditList()
		{
			// update the existing interruptions, which might be anywhere in the list
			//  also let's make sure there are no seconds
			foreach (var item in this.InterruptionsForEdit)
			{
				// Items are matched by Id. A saved item's time is cut to whole minutes only if it
				// differs from the stored value, so untouched times keep their seconds. Unmatched
				// items get both times cut. Example: 10:15:42 becomes 10:15:00.
				var match = this.Interruptions.FirstOrDefault(i => i.Id == item.Id);
				if (match != null)
				{
					if (item.Ended.HasValue && item.Ended != match.Ended)
					{
						var curParts = item.Ended.Value;
						item.Ended = curParts.Date + new TimeSpan(curParts.Hour, curParts.Minute, 0);
					}
					if (item.Began.HasValue && item.Began != match.Began)
					{
						var curParts = item.Began.Value;
						item.Began = curParts.Date + new TimeSpan(curParts.Hour, curParts.Minute, 0);
					}
				}
				else
				{
					if (item.Began.HasValue)
					{
						var curParts = item.Began.Value;
						item.Began = curParts.Date + new TimeSpan(curParts.Hour, curParts.Minute, 0);
					}
					if (item.Ended.HasValue)
					{
						var curParts = item.Ended.Value;
						item.Ended = curParts.Date + new TimeSpan(curParts.Hour, curParts.Minute, 0);
					}
				}
			}
			// The edited objects themselves, not copies, become the new Interruptions. An item
			// with no begin, no end and no reasons is dropped.
			this.Interruptions.Clear();
			foreach (var item in this.InterruptionsForEdit)
			{
				if (item.Began == null && item.Ended == null && (item.Reasons == null || item.Reasons.Count == 0))
					continue;
				this.Interruptions.Add(item);
			}
			this.RaisePropertyChangedForTotals();
		}

		public void RaisePropertyChangedForTotals()
		{
			RaisePropertyChanged("SessionLengthInSeconds");
			RaisePropertyChanged("TotalInterruptionsInSeconds");
		}

		public override void PropertyChangedFinished(string propertyName)
		{
			base.PropertyChangedFinished(propertyName);
			// When the start, the end or the interruptions collection is replaced, both totals are
			// announced again.
			if (propertyName == "OccurredDate" ||
				propertyName == "EndedAt" ||
                propertyName == "Interruptions")
			{
                if (propertyName == "OccurredDate")
                {
					// This uses the same anchoring as the EndedAt setter but writes the field
					// directly, so no EndedAt notification is raised. Example: moving the start to
					// 23:00 on D+2 turns an end of 06:30 into 06:30 on D+3.
					DateTime newEnd = this.OccurredDate.Date.AddSeconds(_endedAt.TimeOfDay.TotalSeconds);

					if (newEnd < this.OccurredDate)
						newEnd = newEnd.AddDays(1);

                    if (_endedAt != newEnd)
                        _endedAt = newEnd;
                }

				RaisePropertyChangedForTotals();
			}
		}

		public decimal SessionLengthInMinutes
		{
			// Example: 5430 seconds divided by 60 gives 90.5. Math.Round on a decimal keeps one
			// decimal, with midpoints rounding to even.
			get { return Math.Round((decimal)this.SessionLengthInSeconds / 60, 1); }
		}

		public string TotalSleepTime
		{
			get
			{
				// Unlike TotalInterruptionsInSeconds, this skips interruptions whose end is not
				// after their begin, and it keeps fractional seconds.
				TimeSpan totalInterruptions = Interruptions.Where(i => i.Ended != null && i.Began != null
                    && i.Ended > i.Began).Select(i => (i.Ended.Value - i.Began.Value)).Aggregate(TimeSpan.Zero, (total, t) => total.Add(t));
                TimeSpan totalSlept = this.EndedAt - this.OccurredDate - totalInterruptions;
				// hh and mm are the hour and minute components only, so whole days and any sign
				// are dropped. Example: 25 h 10 min prints as 01:10.
				return totalSlept.ToString("hh") + ":" + totalSlept.ToString("mm");
			}
		}

		private IEnumerable<string> _exportFields;
		public IEnumerable<string> ExportFields
		{
			get
			{
				// The list is built once and cached. It includes the computed TotalSleepTime
				// alongside the stored fields, in this order.
				return this._exportFields ??
                    (this._exportFields = new List<string>() { "OccurredDate", "EndedAt", "SleepType", "Interruptions",
                        "TotalSleepTime", "Comment" });
			}
		}
    }
}
