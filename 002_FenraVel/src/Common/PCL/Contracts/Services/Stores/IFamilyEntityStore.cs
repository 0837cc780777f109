/*
 * Entity store limited to family-owned entities, exposing the family id it serves.
 */
using FenraVel.Common.PCL.Contracts.Models.Activity;

namespace FenraVel.Common.PCL.Contracts.Services.Stores
{
    public interface IFamilyEntityStore<T> : IEntityStore<T> where T: IFamilyEntity
    {
        System.Guid FamilyId { get; }
    }  
}
