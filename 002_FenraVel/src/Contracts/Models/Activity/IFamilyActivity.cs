/*
 * Activity tied to a family through FamilyId rather than a child.
 */
using System;

namespace FenraVel.Contracts.Models.Activity
{
    public interface IFamilyActivity : IActivity
    {
        Guid FamilyId { get; set; }
    }
}
