/*
 * Returns a family's milk bank settings from the first record stored for that family id, handing
 * it to MilkBankSettingsStore.ProcessOrDefaultSettingsFromLoad.
 */
using FenraVel.Common.PCL.Common.Services.Store.MilkBank;
using FenraVel.Models.Setting.MilkBank;
using System;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;

namespace FenraVel.Common.PCL.ViewModels.DemoStores
{
    public class DemoMilkBankSettingsStore : DemoEntityStore<MilkBankSettings>, IMilkBankSettingsStore
    {
        #region Public Methods
        public async Task<MilkBankSettings> GetMilkBankSettingsForFamily(Guid familyId)
        {
            // When no record exists, FirstOrDefaultAsync gives null, which goes on to that helper.
            return MilkBankSettingsStore.ProcessOrDefaultSettingsFromLoad(familyId, await (await this.LoadAsync(s => s.FamilyId == familyId)
                .ConfigureAwait(false)).FirstOrDefaultAsync());
        }
        #endregion
    }
}
