/*
 * Base identity and change stamp for stored entities; IFamilyEntity adds the owning family, which
 * IFamilyEntityStore requires of its type.
 */
using System;

namespace FenraVel.Common.PCL.Contracts.Models.Activity
{
    public interface IEntity
    {
        Guid Id { get; set; }
        DateTime LastUpdatedOn { get; set; }
    }

    public interface IFamilyEntity : IEntity
    {
        Guid FamilyId { get; set; }
    }
}
