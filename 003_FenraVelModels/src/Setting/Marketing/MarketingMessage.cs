/*
 * Holds one marketing message as a bindable data-contract model: its title, its sections, the
 * campaign state it came from and when it was read. Each setter stores the value and calls
 * RaisePropertyChanged with its own name only when the value differs.
 */
using System;
using System.Collections.ObjectModel;
using System.Runtime.Serialization;
using FenraVel.Models.Base;

namespace FenraVel.Models.Setting.Marketing
{
    /// <summary>
    /// A message of a marketing campaign, with the state the user left it in (read, buttons tapped).
    /// </summary>
    [DataContract(Name = "MarketingMessage", Namespace = "http://FenraVel.example/FenraVel")]
    public class MarketingMessage : CustomModelBase
    {
        private string _title;
        private ObservableCollection<MessageSection> _sections;
        private MarketingCampaignState _campaignState;
        private DateTime? _readOn;

        [DataMember]
        public string Title
        {
            get { return _title; }
            set
            {
                if (_title == value) return;
                _title = value;
                RaisePropertyChanged(nameof(Title));
            }
        }

        [DataMember]
        public ObservableCollection<MessageSection> Sections
        {
            // Never returns null. If no collection was set, or null was assigned, the first read
            // creates and keeps an empty one without a change call, so callers can add sections at
            // once.
            get { return _sections ?? (_sections = new ObservableCollection<MessageSection>()); }
            set
            {
                if (_sections == value) return;
                _sections = value;
                RaisePropertyChanged(nameof(Sections));
            }
        }

        [DataMember]
        public MarketingCampaignState CampaignState
        {
            get { return _campaignState; }
            set
            {
                if (_campaignState == value) return;
                _campaignState = value;
                RaisePropertyChanged(nameof(CampaignState));
            }
        }

        [DataMember]
        public DateTime? ReadOn
        {
            get { return _readOn; }
            set
            {
                if (_readOn == value) return;
                _readOn = value;
                RaisePropertyChanged(nameof(ReadOn));
            }
        }

        /// <summary>
        /// When the campaign reached the user.
        /// </summary>
        public DateTime CreatedOn
        {
            // Yields default(DateTime), that is DateTime.MinValue, when CampaignState is null. It
            // has no DataMember, so it is not serialized, and it raises nothing when CampaignState
            // changes.
            get { return CampaignState?.CreatedOn ?? default(DateTime); }
        }
    }
}
