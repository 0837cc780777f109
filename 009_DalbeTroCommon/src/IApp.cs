using System.Threading.Tasks;

namespace DalbeTro.Common
{
    public interface IApp
    {
        /// <summary>
        /// Returns a task so callers can await the animation before continuing.
        /// </summary>
        Task AnimateInToVisibleAsNeeded(bool forceVisible);
    }
}
