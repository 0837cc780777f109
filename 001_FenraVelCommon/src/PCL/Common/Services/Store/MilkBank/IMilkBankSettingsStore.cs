/*
 * Extends the generic entity store for MilkBankSettings with retrieval of one family's settings.
 */
using System;
using System.Threading.Tasks;
using FenraVel.Common.PCL.Contracts.Services.Stores;
using FenraVel.Models.Setting.MilkBank;

namespace FenraVel.Common.PCL.Common.Services.Store.MilkBank
{
    public interface IMilkBankSettingsStore : IEntityStore<MilkBankSettings>
    {
        Task<MilkBankSettings> GetMilkBankSettingsForFamily(Guid familyId);
    }
}
