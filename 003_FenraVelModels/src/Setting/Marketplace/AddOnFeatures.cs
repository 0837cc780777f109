/*
 * Works out which add-ons a user has by combining AppPurchaseLevelEnum flag values with bitwise
 * operators. EffectivePurchaseLevel always includes the bits of ActualPurchaseLevel. Each Is*
 * property asks Has at read time, so none of them is stored or notified separately.
 */
using FenraVel.Contracts.Enums;
using FenraVel.Models.Base;

namespace FenraVel.Common.PCL.Models.Setting
{
    /// <summary>
    /// The paid features in force. ActualPurchaseLevel is what the user bought; EffectivePurchaseLevel
    /// is the level in force, never below what was bought. Pro levels hold every add-on.
    /// </summary>
    public class AddOnFeatures : CustomModelBase
    {
        private AppPurchaseLevelEnum _actualPurchaseLevel;

        public AppPurchaseLevelEnum ActualPurchaseLevel
        {
            get { return _actualPurchaseLevel; }
            set
            {
                if (_actualPurchaseLevel == value) return;
                _actualPurchaseLevel = value;
                RaisePropertyChanged(nameof(ActualPurchaseLevel));
            }
        }

        private AppPurchaseLevelEnum _effectivePurchaseLevel;

        public AppPurchaseLevelEnum EffectivePurchaseLevel
        {
            // OR-ing keeps every bought bit. Setting the effective level to a smaller set than the
            // actual one still reads back with the actual bits in it.
            get { return _effectivePurchaseLevel | ActualPurchaseLevel; }
            set
            {
                if (_effectivePurchaseLevel == value) return;
                _effectivePurchaseLevel = value;
                RaisePropertyChanged(nameof(EffectivePurchaseLevel));
            }
        }

        public bool IsAdFree => Has(AppPurchaseLevelEnum.AdFree);

        public bool IsHealthEnabled => Has(AppPurchaseLevelEnum.Health);

        public bool IsExportEnabled => Has(AppPurchaseLevelEnum.Export);

        public bool IsAllStatsEnabled => Has(AppPurchaseLevelEnum.AllStats);

        public bool IsBabyCareEnabled => Has(AppPurchaseLevelEnum.BabyCare);

        public bool IsMilkBankEnabled => Has(AppPurchaseLevelEnum.MilkBank);

        private bool Has(AppPurchaseLevelEnum feature)
        {
            var level = EffectivePurchaseLevel;
            // True when the level shares at least one bit with the requested feature, IAPPro or
            // ProFamily, so bits of either pro level pass every feature check. A level with no bit
            // in common with that mask yields false.
            return (level & (feature | AppPurchaseLevelEnum.IAPPro | AppPurchaseLevelEnum.ProFamily)) != 0;
        }
    }
}
