/*
 * Plain serializable record of app-open ad state: whether and when the prompt was accepted, UTC
 * display scheduling times, and an hour-of-day threshold.
 */
using System;
using System.Runtime.Serialization;

namespace FenraVel.Models.Setting
{
    [DataContract]
    public class AppOpenAdSettings
    {
        [DataMember]
        public bool AcceptedPrompt { get; set; }

        [DataMember]
        public DateTime AcceptedPromptOnUtc { get; set; }

        [DataMember]
        public DateTime NextDisplayAfter { get; set; }

        [DataMember]
        public DateTime LastDisplayedAtUtc { get; set; }

        [DataMember]
        public int DisplayAdAfterHourOfDay { get; set; }

        /// <summary>
        /// Nullable, so an unset value stays distinct from any real time.
        /// </summary>
        [DataMember]
        public DateTime? RemoveCloseButtonAfterUtc { get; set; }


    }
}
