/*
 * Records one user's interaction with one campaign as plain auto-properties, with no change
 * notification. The read time and the four button-tap times are nullable and independent, so any
 * combination of them can be null.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics.Contracts;
using System.Runtime.Serialization;
using FenraVel.Common.PCL.Contracts.Models.Activity;

namespace FenraVel.Models.Setting.Marketing
{
    [DataContract(Name = "MarketingCampaignState", Namespace = "http://schemas.example/app")]
    public class MarketingCampaignState : IEntity
    {
        #region Properties

        [DataMember]
        public Guid Id { get; set; }

        [DataMember]
        public Guid UserId { get; set; }

        [DataMember]
        public Guid CampaignId { get; set; }

        [DataMember]
        public DateTime CreatedOn { get; set; }

        [DataMember]
        public DateTime LastUpdatedOn { get; set; }

        /// <summary>
        /// Null means no read time has been set, which is distinct from DateTime.MinValue.
        /// </summary>
        [DataMember]
        public DateTime? ReadOn { get; set; }

        [DataMember]
        public DateTime? Button1TappedOn { get; set; }

        [DataMember]
        public DateTime? Button2TappedOn { get; set; }

        [DataMember]
        public DateTime? Button3TappedOn { get; set; }

        [DataMember]
        public DateTime? Button4TappedOn { get; set; }

        #endregion Properties
    }
}
