/*
 * Records one user's acceptance of a policy version, with the device, operating system and app
 * details captured at that moment, as plain serialized auto-properties without change
 * notification.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics.Contracts;
using System.Runtime.Serialization;
using FenraVel.Common.PCL.Contracts.Models.Activity;

namespace FenraVel.Models.Setting
{
    [DataContract(Name = "PolicyAcceptance", Namespace = "http://schemas.example/app")]
    public class PolicyAcceptance : IEntity
    {
        #region Properties

        [DataMember]
        public Guid Id { get; set; }

        [DataMember]
        public DateTime LastUpdatedOn { get; set; }

        [DataMember]
        public Guid UserId { get; set; }

        /// <summary>
        /// A short, so only versions from -32768 to 32767 fit, and nothing rejects negative values.
        /// </summary>
        [DataMember]
        public short VersionAccepted { get; set; }

        [DataMember]
        public DateTime AcceptedOn { get; set; }

        [DataMember]
        public string Device { get; set; }

        [DataMember]
        public string AppVersion { get; set; }

        [DataMember]
        public string OS { get; set; }

        [DataMember]
        public string OSVersion { get; set; }

        [DataMember]
        public string Manufacturer { get; set; }
        #endregion Properties
    }
}
