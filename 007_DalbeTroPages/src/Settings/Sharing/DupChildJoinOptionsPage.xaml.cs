/*
 * Swaps between three prompt panels as the bound view model's prompt level advances. The
 * constructor takes the view model from the binding context, listens for PromptLevel changes and
 * shows only the first prompt. When the level becomes Second or HasActivities, the matching
 * animation fades out the current prompt while the new one fades in and slides up. The field
 * recording the displayed level keeps a repeated notification from replaying an animation.
 */
using System.Threading.Tasks;
using FenraVel.Common.PCL.ViewModels.Settings.Sharing;
using DalbeTro.Common.CustomControls.Base;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DalbeTro.Pages.Settings.Sharing
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DupChildJoinOptionsPage : cBasePage
    {
        private DupChildJoinOptionsViewModel _vm;
        private PromptLevelEnum _promptLevelDisplayed;

        public DupChildJoinOptionsPage()
        {
            InitializeComponent();
            // InitializeComponent must leave a DupChildJoinOptionsViewModel as the binding
            // context; otherwise the cast gives null and the next line throws.
            _vm                                      =  BindingContext as DupChildJoinOptionsViewModel;
            _vm.PropertyChanged                      += Vm_PropertyChanged;
            InitPageElements();
        }

        private void InitPageElements()
        {
            FirstPrompt.IsVisible                    = true;
            SecondPrompt.IsVisible                   = false;
            HasActivitiesPrompt.IsVisible            = false;
        }

        private void Vm_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(DupChildJoinOptionsViewModel.PromptLevel))
            {
                if (_vm.PromptLevel == PromptLevelEnum.Second)
                {
                    // The task is discarded, so the handler returns at once and the animation runs
                    // on its own.
                    _ = AnimateToSecondPrompt();
                }

                if (_vm.PromptLevel == PromptLevelEnum.HasActivities)
                {
                    _ = AnimateToHasActivitiesPrompt();
                }
            }
        }

        private async Task AnimateToSecondPrompt()
        {
            if (_promptLevelDisplayed == PromptLevelEnum.Second) return;

            // This is set before any await, so a second notification arriving mid-animation
            // returns at the guard above.
            _promptLevelDisplayed                    = PromptLevelEnum.Second;

            SecondPrompt.Opacity                     = 0;
            SecondPrompt.IsVisible                   = true;
            // A zero-length translation places the prompt 50 units lower at once, so the next step
            // slides it up into place.
            await SecondPrompt.TranslateTo(0, 50, 0);

            // All three animations run together over 250 ms.
            await Task.WhenAll(
                FirstPrompt.FadeTo(0, 250),
                SecondPrompt.FadeTo(1, 250),
                SecondPrompt.TranslateTo(0, 0, 250)

            );

            // Hidden only after its fade finishes, so it drops out of the layout without a visible
            // jump.
            FirstPrompt.IsVisible                    = false;

        }

        /// <summary>
        /// Follows the same steps as AnimateToSecondPrompt, fading out SecondPrompt.
        /// </summary>
        private async Task AnimateToHasActivitiesPrompt()
        {
            if (_promptLevelDisplayed == PromptLevelEnum.HasActivities) return;

            _promptLevelDisplayed                    = PromptLevelEnum.HasActivities;

            HasActivitiesPrompt.Opacity              = 0;
            HasActivitiesPrompt.IsVisible            = true;
            await HasActivitiesPrompt.TranslateTo(0, 50, 0);

            await Task.WhenAll(
                SecondPrompt.FadeTo(0, 250),
                HasActivitiesPrompt.FadeTo(1, 250),
                HasActivitiesPrompt.TranslateTo(0, 0, 250)
            );

            SecondPrompt.IsVisible                   = false;

        }
    }
}
