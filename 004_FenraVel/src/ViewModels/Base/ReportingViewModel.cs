using FenraVel.Common.Services;
using FenraVel.Contracts.Services.Navigation;

namespace FenraVel.ViewModels.Base
{
    /// <summary>
    /// Screen base for reports; adds nothing to BrimebexViewModelBase.
    /// </summary>
    public class ReportingViewModel : BrimebexViewModelBase
    {
        public ReportingViewModel(INavigationService navigationService) : base(navigationService)
        {
        }
    }
}
