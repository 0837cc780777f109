/*
 * Base shape of a recorded activity: when it occurred, when and by whom it was created, and an
 * editing flag.
 */
using System;
using FenraVel.Common.PCL.Contracts.Models.Activity;

namespace FenraVel.Contracts.Models.Activity
{
    public interface IActivity : IEntity
    {
        DateTime OccurredDate { get; set; }
        DateTime CreatedDate { get; set; }
        Guid CreatedBy { get; set; }
        bool IsBeingEdited { get; set; }
    }
}
