/*
 * Checks attribution data passed as a string dictionary and logs it asynchronously.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace FenraVel.Common.PCL.Contracts.Services.Analytics
{
    public interface IStoreAttributionService
    {
        Task CheckAndLogAttribution(Dictionary<string, string> branchData);
    }
}
