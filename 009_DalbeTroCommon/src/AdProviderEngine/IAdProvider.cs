/*
 * Contract AdProviderEngine drives: load an ad, report load state, take an error callback, clean
 * up.
 */
using System;
using System.Threading.Tasks;

namespace DalbeTro.Common.AdProviderEngine
{
    public interface IAdProvider : IDisposable
    {
        bool AdLoaded { get; set; }
        Task LoadAd();
        void SetOnErrorAction(Action<IAdProvider, string, Exception> onErrorAction);
        void CleanUp();
        bool WaitForAdToLoad { get; }
    }
}
