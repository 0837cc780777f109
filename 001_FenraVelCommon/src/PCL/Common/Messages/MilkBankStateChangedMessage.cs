/*
 * Immutable payload holding a family Guid and the WasSentFromSyncMilkBank flag, both fixed at
 * construction.
 */
using System;

namespace FenraVel.Common.PCL.Common.Messages
{
    public class MilkBankStateChangedMessage
    {
        public Guid FamilyId { get; }
        public bool WasSentFromSyncMilkBank { get; }

        public MilkBankStateChangedMessage(Guid familyId, bool wasSentFromSyncMilkBank)
        {
            FamilyId = familyId;
            WasSentFromSyncMilkBank = wasSentFromSyncMilkBank;
        }
    }
}
