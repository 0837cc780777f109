using DalbeTro.Common.CustomControls.Base;
using FenraVel.Common.PCL.ViewModels.DailyActivity.Parts;
using Xamarin.Forms.Xaml;

namespace DalbeTro.Pages.DailyActivities.InputPanels.EditDetailPages
{
    /// <summary>
    /// Lists a breast feeding's intervals (side, start, length) with the reasons each one stopped;
    /// Save writes them back to the session through the view model, which then goes back.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EditBreastFeedingIntervalsPage : cBasePage
    {
        public EditBreastFeedingIntervalsPage(EditBreastFeedingIntervalsViewModel viewModel)
        {
            InitializeComponent();

            BindingContext = viewModel;
        }
    }
}
