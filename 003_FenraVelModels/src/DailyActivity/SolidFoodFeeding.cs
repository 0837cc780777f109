/*
 * Describes a solid-food feeding built on BaseChildActivity: the foods given, an amount kept as
 * free text, reactions, a comment and the field names used for export. The three collections are
 * created on first read, so their getters never return null. Validation requires at least one food
 * type and records or clears that error before the inherited checks run.
 */
using FenraVel.Contracts.Enums;
using FenraVel.Contracts.Models;
using FenraVel.Models.Base;
using FenraVel.Resx.ModelValidation.DailyActivity;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Runtime.Serialization;

namespace FenraVel.Models.DailyActivity
{
    [DataContract(Name = "SolidFoodFeeding", Namespace = "http://FenraVel.Me/FenraVel")]
    public class SolidFoodFeeding : BaseChildActivity, IExportable
    {
		private ObservableCollection<string> _reactions;
		[DataMember]
		public ObservableCollection<string> Reactions
		{
			get { return this._reactions ?? (this._reactions = new ObservableCollection<string>()); }
			set
			{
				if (_reactions == value) return;
				_reactions = value;
				RaisePropertyChanged("Reactions");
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

		private ObservableCollection<string> _typesOfFood;
		[DataMember]
		public ObservableCollection<string> TypesOfFood
		{
			get { return this._typesOfFood ?? (this._typesOfFood = new ObservableCollection<string>()); }
			set
			{
				if (_typesOfFood == value) return;
                _typesOfFood = value;
				RaisePropertyChanged("TypesOfFood");
			}
		}

        public override void ValidateEntity()
        {
            ValidateTypeSelected();
            base.ValidateEntity();
        }

        /// <summary>
        /// Returns whether at least one food type is chosen. It also adds or removes the matching
        /// error on TypesOfFood, so calling it alone refreshes that one rule.
        /// </summary>
        public bool ValidateTypeSelected()
        {
            // Because the getter creates the list, this counts an empty list instead of failing
            // when no types were ever set.
            if (this.TypesOfFood.Count == 0)
            {
                AddError("TypesOfFood", Locale_Validation_DailyActivity.SolidFoodFeeding_TypesOfFoodRequired, false);
                return false;
            }
            RemoveError("TypesOfFood", Locale_Validation_DailyActivity.SolidFoodFeeding_TypesOfFoodRequired);
            return true;
        }

		/// <summary>
		/// The amount is free text, unlike the decimal amount of a bottle feeding, so no number,
		/// range or unit is checked.
		/// </summary>
		private string _amount;
		[DataMember]
		public string Amount
		{
			get { return _amount; }
			set
			{
				if (_amount == value) return;
				_amount = value;
				RaisePropertyChanged("Amount");
			}
		}

		private IEnumerable<string> _exportFields;
		public IEnumerable<string> ExportFields
		{
			get
			{
				// The list is cached after the first read. It starts with the inherited
				// OccurredDate, followed by this class's own fields.
				return this._exportFields ??
                    (this._exportFields = new List<string>() { "OccurredDate", "TypesOfFood", "Amount", "Reactions", "Comment" });
			}
		}
    }
}
