/*
 * Base of family-scoped reference data: its own id plus owning family id.
 */
using System;

namespace FenraVel.Contracts.Models.ReferenceData
{
    public interface IReferenceData
    {
        Guid Id { get; set; }
        Guid FamilyId { get; set; }
    }
}
