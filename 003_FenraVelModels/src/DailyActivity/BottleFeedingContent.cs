/*
 * Holds one bottle feeding's id, contents, amount and unit flag as serializable properties. Each
 * setter returns early on an equal value and otherwise raises a change notification through the
 * base class. AmountAndContent and ToString both print the decimal amount through double with the
 * G format, and only AmountAndContent adds a unit suffix chosen by IsMetric.
 */
using FenraVel.Models.Base;
using FenraVel.Resx.ModelValidation.DailyActivity;
using FenraVel.Resx.ModelValidation.Shared;
using FenraVel.Resx.Shared;
using System;
using System.Runtime.Serialization;

namespace FenraVel.Models.DailyActivity
{
    [DataContract(Name = "BottleFeedingContent", Namespace = "http://FenraVel.Me/FenraVel")]
    public class BottleFeedingContent : CustomModelBase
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

		private string _contents;
		[DataMember]
		public string Contents
		{
			get { return _contents; }
			set
			{
				if (_contents == value) return;
				_contents = value;
				RaisePropertyChanged("Contents");
			}
		}

		private decimal _amount;
		[DataMember]
		public decimal Amount
		{
			get { return _amount; }
			set
			{
				if (_amount == value) return;
				_amount = value;
				RaisePropertyChanged("Amount");
			}
		}

		private bool _isMetric; 
		[DataMember]
		public bool IsMetric
		{
			get { return _isMetric; }
			set
			{
				if (_isMetric == value) return;
				_isMetric = value;
				RaisePropertyChanged("IsMetric");
			}
		}

		public string AmountAndContent
		{
			get
			{
				// IsMetric true picks the milliliters suffix and false the fluid ounces suffix.
				string suffix = this.IsMetric ? Locale_Shared.FluidMillilitersSuffix : Locale_Shared.FluidOuncesSuffix;
                // The amount is cast to double before the G format, so trailing decimal zeros
                // drop. Example: Amount 4.50 prints as 4.5, then the suffix, then Contents.
                return string.Format("{0:G} {1} {2}", (double)this.Amount, suffix, this.Contents);
			}
		}

		public override string ToString()
		{
			return string.Format("{0:G} - {1}", (double)this.Amount, this.Contents);
		}
    }
}
