/*
 * Loads one family's milk bank settings through the base entity store. When none are stored, it
 * uses a new settings object with 6- and 12-month freezer defaults. It then brings the per-child
 * entries in line with the children of the currently selected family. The static reconciliation
 * step is public, so settings loaded elsewhere can go through it too.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading.Tasks;
using FenraVel.Common.PCL.Contracts.Services.FileStore;
using FenraVel.Common.Services;
using FenraVel.Models.Setting.MilkBank;

namespace FenraVel.Common.PCL.Common.Services.Store.MilkBank
{
    public class MilkBankSettingsStore : GlobalEntityStore<MilkBankSettings>, IMilkBankSettingsStore
    {
        public MilkBankSettingsStore(IFileStore fileStore)
            : base(fileStore)
        {
        }

        public MilkBankSettingsStore(IFileStore fileStore, bool syncingDisabled)
            : base(fileStore, syncingDisabled)
        {
        }
        

        public async Task<MilkBankSettings> GetMilkBankSettingsForFamily(Guid familyId)
        {
            // The inner await yields the loaded sequence, and FirstOrDefaultAsync takes the first
            // settings whose FamilyId matches, or null when there are none.
            var milkBankSettings = await (await base.LoadAsync((s) => s.FamilyId == familyId).ConfigureAwait(false)).FirstOrDefaultAsync();
            
            milkBankSettings = ProcessOrDefaultSettingsFromLoad(familyId, milkBankSettings);
            return milkBankSettings;
        }

        public static MilkBankSettings ProcessOrDefaultSettingsFromLoad(Guid familyId, MilkBankSettings milkBankSettings)
        {
            if (milkBankSettings == null)
            {
                milkBankSettings = new MilkBankSettings
                {
                    FamilyId = familyId,
                    DefaultFreezerExpirationMonths = 6,
                    DefaultDeepFreezerExpirationMonths = 12
                };
            }

            // Children come from the globally selected family, not from the familyId argument.
            var children = GlobalSettings.AppSettings.SelectedFamily.Children.ToList();
            var settingsChildren = milkBankSettings.ChildSettings;
            // For each child: an inactive child with an entry loses it, and an active child
            // without one gains it. An active child's existing entry gets its Child refreshed.
            // Entries for children not in this list stay as they are.
            foreach (var child in children)
            {
                var childSetting = settingsChildren.FirstOrDefault((c) => c.ChildId == child.ChildId);
                if (child.IsInactive && childSetting != null)
                {
                    settingsChildren.Remove(childSetting);
                }
                else if (childSetting == null && !child.IsInactive)
                {
                    settingsChildren.Add(new MilkBankSettingsChild { Child = child, ChildId = child.ChildId});
                }
                else if (childSetting != null)
                {
                    childSetting.Child = child;
                }
            }
            return milkBankSettings;
        }
    }
}
