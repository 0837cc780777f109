/*
 * Builds a deep link string asynchronously from two optional object dictionaries, both defaulting
 * to null.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace FenraVel.Common.PCL.Contracts.Services.DeepLinking
{
    public interface IDeepLinkingService
    {
        Task<string> CreateDeepLink(Dictionary<string, object> objectsToSerializeAndSend=null, Dictionary<string, object> objectsToSend = null);
    }
}
