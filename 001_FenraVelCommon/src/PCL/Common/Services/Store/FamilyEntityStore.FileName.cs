using FenraVel.Common.Helpers;

namespace FenraVel.Common.PCL.Common.Services.Store
{
    public partial class FamilyEntityStore<T>
    {
        public override string GetFileNameForEntity(T entity)
        {
            // Family entities carry no date in their name: one file per id under the family's folder.
            return FileNameHelper.GetFileNameForGuid(entity.Id);
        }
    }
}
