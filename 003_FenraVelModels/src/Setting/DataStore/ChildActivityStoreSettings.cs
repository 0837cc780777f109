using System;

namespace FenraVel.Models.Setting.DataStore
{
    /// <summary>
    /// Which child (and family) a child activity store reads and writes.
    /// </summary>
    public class ChildActivityStoreSettings
    {
        public ChildActivityStoreSettings(Guid childId, Guid familyId)
        {
            ChildId = childId;
            FamilyId = familyId;
        }

        public Guid ChildId { get; }

        public Guid FamilyId { get; }
    }
}
