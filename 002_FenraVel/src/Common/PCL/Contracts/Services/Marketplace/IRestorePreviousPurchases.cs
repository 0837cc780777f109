/*
 * Restores earlier store purchases asynchronously, returning an int result.
 */
using System.Threading.Tasks;

namespace FenraVel.Common.PCL.Contracts.Services.Marketplace
{
    public interface IRestorePreviousPurchases
    {
        Task<int> RestorePreviousPurchases();
    }
}
