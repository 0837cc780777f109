/*
 * A review card that shows a shortened body with a read-more control until the user expands it.
 * Expanding copies the full body into the short-body property, hides the control and tracks an
 * analytics event. After a 300 ms delay on the main thread, it re-measures the body label, forces
 * layout on every ancestor layout, and asks the nearest enclosing ProductUpgradePage to resize its
 * views.
 */
using Syncfusion.XForms.Border;
using FenraVel.Common.PCL.ViewModels.Settings.AppStore;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using FenraVel.Common.Services;
using System.Collections.Generic;
using FenraVel.Common.PCL.ViewModels.Settings.AppStore.CopyBuilderParts;
using System.Threading.Tasks;

namespace DalbeTro.Pages.Settings.AppStore.Parts
{
    public partial class AppReviewPanel : ContentView
    {
        /// <summary>
        /// Each property has no default value, so it stays null until the view's user sets or binds
        /// it.
        /// </summary>
        public static readonly BindableProperty BP_TitleProperty = BindableProperty.Create(nameof(BP_Title), typeof(string), typeof(AppReviewPanel));
        public static readonly BindableProperty BP_UserNameProperty = BindableProperty.Create(nameof(BP_UserName), typeof(string), typeof(AppReviewPanel));
        public static readonly BindableProperty BP_BodyProperty = BindableProperty.Create(nameof(BP_Body), typeof(string), typeof(AppReviewPanel));
        public static readonly BindableProperty BP_ShortBodyProperty = BindableProperty.Create(nameof(BP_ShortBody), typeof(string), typeof(AppReviewPanel));

        private Command _showMoreCommand;
        /// <summary>
        /// Starts true so the read-more control is visible until the first expansion.
        /// </summary>
        private bool _showReadMore = true;

        public AppReviewPanel()
        {
            InitializeComponent();
        }

        public string BP_Title
        {
            get => (string)GetValue(BP_TitleProperty);
            set => SetValue(BP_TitleProperty, value);
        }

        public string BP_UserName
        {
            get => (string)GetValue(BP_UserNameProperty);
            set => SetValue(BP_UserNameProperty, value);
        }

        public string BP_Body
        {
            get => (string)GetValue(BP_BodyProperty);
            set => SetValue(BP_BodyProperty, value);
        }

        public string BP_ShortBody
        {
            get => (string)GetValue(BP_ShortBodyProperty);
            set => SetValue(BP_ShortBodyProperty, value);
        }

        /// <summary>
        /// Raises a change notification only when the value actually changes, so repeated
        /// expansions notify nothing.
        /// </summary>
        public bool ShowReadMore
        {
            get => _showReadMore;
            set
            {
                if (value == _showReadMore)
                    return;

                _showReadMore = value;
                OnPropertyChanged(nameof(ShowReadMore));
            }
        }

        /// <summary>
        /// Created on first access and then cached, so bindings always get the same instance.
        /// </summary>
        public Command ShowMoreCommand => _showMoreCommand ?? (_showMoreCommand = new Command(ShowMore));

        private void ShowMore()
        {
            // The label bound to the short body now shows the full text, and expanding again
            // leaves the same result.
            BP_ShortBody = BP_Body;
            ShowReadMore = false;

            Device.BeginInvokeOnMainThread(async () =>
            {
                // force the height of the bodylabel to update after the animation is finished
                await Task.Delay(300);
                var BodyLabel = this.BodyLabel;
                var width = LayoutRoot.Width;
                // Measuring with unbounded height returns the full height of the wrapped text at
                // that width, which becomes a fixed height request.
                var measure = BodyLabel.Measure(width - 4, double.PositiveInfinity);
                BodyLabel.HeightRequest = measure.Request.Height;

                // Trigger layout update for the layout containing the reviews to make sure everything recalced correctly
                var container = (Layout)Parent;
                // The cast requires the direct parent to be a Layout.
                container.ForceLayout();
                // Setting -1 clears any fixed height so the container sizes to its content again.
                container.HeightRequest = -1;

                // search up the chain updating all the layouts and see if we can reach the parent ProductUpgradePage to call ResizeViewsForBugFix
                var current = container.Parent;
                // Visits every ancestor up to the root, resetting each Layout in the same way as
                // the container.
                while (current != null)
                {
                    if (current is Layout layout)
                    {
                        layout.ForceLayout();
                        layout.HeightRequest = -1;
                    }
                    current = current.Parent;
                }

                // Starts again from the container's parent, so the nearest ProductUpgradePage
                // ancestor is found; if there is none, page stays null and no resize is requested.
                current = container.Parent;
                ProductUpgradePage page = null;
                while (current != null)
                {
                    if (current is ProductUpgradePage productUpgradePage)
                    {
                        page = productUpgradePage;
                        break;
                    }

                    current = current.Parent;
                }

                page?.ResizeViewsForBugFix();
            });

            // Stays null when the binding context is not a CopyItem, but the event is still
            // tracked without properties.
            Dictionary<string, string> properties = null;
            if (BindingContext is CopyItem copy)
            {
                properties = new Dictionary<string, string>
                {
                    { "Review", copy?.ReviewTitle },
                    { "ReviewUser", copy?.ReviewUserName }
                };
            }
            GlobalServices.Analytics.TrackEvent("InAppPurchase", "Expand-Review", properties);
        }
    }
}
