/*
 * Represents one break in a sleep session, with an id, optional begin and end times and a list of
 * reasons. Setting Began or Ended runs ValidateEntity before the change is announced. That check
 * may rewrite the backing fields directly, and it flags an error on Began when the end is earlier
 * than the begin. NormalizeToActivityDate places both times relative to a session's start, and
 * CopyFrom builds a detached copy for editing.
 */
using FenraVel.Models.Base;
using FenraVel.Resx.ModelValidation.DailyActivity;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.Serialization;

namespace FenraVel.Models.DailyActivity
{
    [DataContract(Name = "SleepingInterruption", Namespace = "http://FenraVel.Me/FenraVel")]
    public class SleepingInterruption : CustomModelBase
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

		private DateTime? _ended;
		[DataMember]
		public DateTime? Ended
		{
			get { return _ended; }
			set
			{
				if (_ended == value) return;
				_ended = value;
                ValidateEntity();
				RaisePropertyChanged("Ended");
			}
		}

		private DateTime? _began;
		[DataMember]
		public DateTime? Began
		{
			get { return _began; }
			set
			{
				if (_began == value) return;
				_began = value;
                ValidateEntity();
				RaisePropertyChanged("Began");
			}
		}

		private ObservableCollection<string> _reasons;
		[DataMember]
		public ObservableCollection<string> Reasons
		{
			get { return this._reasons ?? (this._reasons = new ObservableCollection<string>()); }
			set
			{
				if (_reasons == value) return;
				_reasons = value;
				RaisePropertyChanged("Reasons");
			}
		}

        /// <summary>
        /// Reasons is copied into a new collection, so the copy and the donor do not share one.
        /// </summary>
        public void CopyFrom(SleepingInterruption donor)
        {
            // These assignments go through the setters, so they raise notifications and run
            // validation after Began and again after Ended.
            this.Id = donor.Id;
            this.Began = donor.Began;
            this.Ended = donor.Ended;
            this.Reasons = new ObservableCollection<string>(donor.Reasons);
        }

        public override void ValidateEntity()
        {
			if (this.Ended != null && this.Began != null)
			{
				var end = (DateTime)this.Ended;
                var start = (DateTime)this.Began;
				// Only times of day are compared here. Example: a begin at 23:30 and an end at
				// 00:15 differ by -23:15, which is more than 12 hours. The end is put on the
				// begin's date, and because it is then earlier, it moves to the next day.
				var timeSpan = this.Ended.Value.TimeOfDay - this.Began.Value.TimeOfDay;
				if (Math.Abs(timeSpan.Hours) > 12)
				{
					end = start.Date + end.TimeOfDay;
                    if (end < start)
						end = end.AddDays(1);
					this._ended = end;
				}
				// When both times fall in the same minute and the end's seconds are below the
				// begin's, both are cut to the minute, so they become equal instead of reversed.
				// Example: 02:10:40 to 02:10:05 becomes 02:10:00 for both.
				if (end.Hour == start.Hour && end.Minute == start.Minute && end.Second < start.Second)
				{
					this._ended = end.Date + new TimeSpan(end.Hour, end.Minute, 0);
					this._began = start.Date + new TimeSpan(start.Hour, start.Minute, 0);
				}

				var errorMessage = Locale_Validation_DailyActivity.SleepingInterruption_AwakeAfterBegan;
				// The comparison reads the possibly rewritten fields, so the error on Began clears
				// once the adjustments leave the end at or after the begin.
				if (this.Ended < this.Began)
					this.AddError("Began", errorMessage, false);
				else
					this.RemoveError("Began", errorMessage);
            }
            
			base.ValidateEntity();
        }

        public void NormalizeToActivityDate(DateTime occurredDate)
        {
			// at times we need to force the dates in to the appropriate date frame

			if (this.Began != null)
			{
				// The method only adjusts when both times are set, and otherwise leaves the
				// interruption untouched.
				if (this.Ended != null)
				{
					// Both times keep their time of day but move onto the session's date.
					// firstMinuteOfDay is the session start with its seconds removed.
					DateTime end = occurredDate.Date + this.Ended.Value.TimeOfDay;
					DateTime start = occurredDate.Date + this.Began.Value.TimeOfDay;
					DateTime firstMinuteOfDay = occurredDate.Date + new TimeSpan(occurredDate.Hour, occurredDate.Minute, 0);
					// Example: a session starting at 21:00 on D with an interruption at 01:30
					// gives a start of 01:30 on D. That is before 21:00, so both times shift to
					// D+1.
					if (new DateTime(start.Date.Year, start.Date.Month, start.Date.Day, start.Hour, start.Minute, 0) < firstMinuteOfDay)
					{
						// the start time got pushed up, so this is after midnight - let's adjust dates by a day
						start = start.AddDays(1);
						end = end.AddDays(1);
					}
					// An end whose time of day is earlier than the start's crosses midnight and
					// moves one more day. Example: 23:50 to 00:20 puts the end on the following
					// date.
					if (end.TimeOfDay < start.TimeOfDay)
					{
						end = end.AddDays(1);
					}

					// The fields are written directly so the setters do not validate between the
					// two assignments. The notifications and a single validation follow.
					this._began = start;
					this._ended = end;

					RaisePropertyChanged("Began");
					RaisePropertyChanged("Ended");
					this.ValidateEntity();
				}
			}
        }

        public override string ToString()
        {
            // A null time formats as empty text.
            return this.Began.ToString()+ " - " + this.Ended.ToString() + " " + string.Join("|", Reasons);
        }
    }
}
