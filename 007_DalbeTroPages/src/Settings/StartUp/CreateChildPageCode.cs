/*
 * Builds a code-only page where the user types a child's name, with an explanation label above and
 * a cancel/continue button row below, each button wired to a command on the view model. The view
 * model comes from App.Locator and must be assigned before CreateChildInputPanel runs, because
 * that method reads its ChildAccount. The finished stack is passed with an image file name to a UI
 * helper, whose result becomes the page content.
 */
using DalbeTro.Common.CustomControls;
using Xamarin.Forms;
using FenraVel.ViewModels.Settings.StartUp;
using DalbeTro.Common.CustomControls.Base;
using static DalbeTro.Common.Constants;
using DalbeTro.Helpers;
using FenraVel.Resx.Settings.StartUp;

namespace DalbeTro.Pages.Settings.StartUp
{
    public class CreateChildPageCode : cBasePage
    {
        /// <summary>
        /// Assigned once in the constructor and then shared by the buttons and the input panel.
        /// </summary>
        private CreateChildViewModel _viewModel;
        public CreateChildPageCode()
        {
            _viewModel = App.Locator.CreateChildViewModel;

            // Starts hidden and nothing on this page shows it, so only the continue button is seen
            // unless IsVisible is changed elsewhere.
            Button cancelButton = new Button()
            {
                Text = Locale_CreateChild.CancelAddChildButtonLabel,
                Command = _viewModel.CancelAddCommand,
                IsVisible = false
            };

            Button allDoneButton = new Button()
            {
                Text = Locale_CreateChild.ContinueButtonLabel,
                Command = _viewModel.AllDoneCommand
            };
            // The continue button goes into the star-width second column so it fills the leftover
            // width; the cancel button stays in column 0, the auto-width column.
            Grid.SetColumn(allDoneButton, 1);

            StackLayout rootStackLayout = new StackLayout()
            {
                Padding = DefaultPagePadding,
                Spacing = 10,
                Children =
                {
                    new StackLayout()
                    {
                        Children =
                        {
                            new Label()
                            {
                                Text = Locale_CreateChild.Explanation,
                                FontSize = DalbeTro.Common.Constants.FontSize.Medium
                            }
                        }
                    },
                    CreateChildInputPanel(),
                    new Grid()
                    {
                        ColumnDefinitions = {
                            new ColumnDefinition() { Width=GridLength.Auto },
                            new ColumnDefinition() { Width=new GridLength(1, GridUnitType.Star) }
                        },
                        Children =
                        {
                            cancelButton,
                            allDoneButton
                        }
                    }
                }
            };
            Content = UIHelpers.CreateNewLayoutWithImageAsBackImage(rootStackLayout, "FadedLogoForBackOfPage.png", Aspect.AspectFit);
            Title = Locale_CreateChild.PageTitle;
        }

        private View CreateChildInputPanel()
        {
            EntryWithLabel childNameEntry = new EntryWithLabel()
            {
                Placeholder = Locale_CreateChild.NameLabel
            };
            // The path "Name" resolves against the panel's BindingContext, ChildAccount, not the
            // view model, so two-way mode writes typed text straight into ChildAccount.Name.
            childNameEntry.SetBinding(Entry.TextProperty, new Binding("Name", BindingMode.TwoWay));
            StackLayout childInputPanelLayout = new StackLayout()
            {
                BindingContext = _viewModel.ChildAccount,
                Children = 
                {
                    childNameEntry
                }
            };

            return childInputPanelLayout;
        }
    }
}
