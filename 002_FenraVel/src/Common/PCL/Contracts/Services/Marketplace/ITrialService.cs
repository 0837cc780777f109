/*
 * Trial handling for add-on products: updates an AddOnProduct's trial fields, starts a trial with
 * a bool result, and reports the active trial's purchase level.
 */
using System.Threading.Tasks;
using FenraVel.Contracts.Enums;
using FenraVel.Contracts.Services.Marketplace;

namespace FenraVel.Common.PCL.Contracts.Services.Marketplace
{
    public interface ITrialService
    {
        Task UpdateTrialProperties(AddOnProduct product);
        Task<bool> StartTrial(AddOnProduct addOnProduct);
        Task<AppPurchaseLevelEnum> GetActiveTrialPurchaseLevel();
    }
}
