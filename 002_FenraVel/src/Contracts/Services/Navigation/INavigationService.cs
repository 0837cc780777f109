/*
 * Page navigation by name, going back, popping to root with optional animation, and scrolling to
 * top.
 */
using System.Threading.Tasks;

namespace FenraVel.Contracts.Services.Navigation
{
    public interface INavigationService
    {
        Task NavigateToAsync(string pageName);

        Task GoBack();

        void ScrollToTop();

        Task PopToRootPage(bool animate = true);
    }
}
