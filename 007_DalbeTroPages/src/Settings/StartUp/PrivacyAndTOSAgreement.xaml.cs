/*
 * Shows a terms and privacy agreement view that reads its XAML-set binding context as a view
 * model. For users who are not new, it adds one bulleted row to a details grid for each non-blank
 * localized detail string. It also logs a page-navigation analytics event and creates a browser
 * URL helper on first use.
 */
using FenraVel.Common.Services;
using DalbeTro.Common.CustomControls.Base;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DalbeTro.Pages.Settings.StartUp
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PrivacyAndTOSAgreement : ContentView
    {
        private DisplayURLInBrowserPageHelper _urlHelper;

        public PrivacyAndTOSAgreement()
        {
            InitializeComponent();

            // The binding context must already be this view model once InitializeComponent
            // returns, because the result of the as-cast is used directly.
            if (!(this.BindingContext as FenraVel.Common.PCL.ViewModels.Settings.StartUp.PrivacyAndTOSViewModel).IsNewUser)
            {
                UpdateExistingUserGrid();
            }

            GlobalServices.Analytics.TrackPageNavigation("PrivacyAndTOSAgreement");
        }

        #region Existing User

        private void UpdateExistingUserGrid()
        {
            // Details two through five are added in this order, and each non-blank one takes the
            // next new grid row.
            AddExistingDetailIfNeeded(FenraVel.Resx.Settings.StartUp.Locale_PrivacyAndTOSAgreement.ExistingUser_TermsUpdatedDetail2);
            AddExistingDetailIfNeeded(FenraVel.Resx.Settings.StartUp.Locale_PrivacyAndTOSAgreement.ExistingUser_TermsUpdatedDetail3);
            AddExistingDetailIfNeeded(FenraVel.Resx.Settings.StartUp.Locale_PrivacyAndTOSAgreement.ExistingUser_TermsUpdatedDetail4);
            AddExistingDetailIfNeeded(FenraVel.Resx.Settings.StartUp.Locale_PrivacyAndTOSAgreement.ExistingUser_TermsUpdatedDetail5);
        }

        private void AddExistingDetailIfNeeded(string detail)
        {
            // A blank or whitespace-only detail adds neither a row nor labels.
            if (string.IsNullOrWhiteSpace(detail)) { return; }

            ExistingUserDetailsGrid.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });

            var bulletImage = new cLabel()
            {
                Text = " • ",
                VerticalOptions = LayoutOptions.Center
            };
            bulletImage.SetDynamicResource(VisualElement.StyleProperty, "BodyStyle");
            // This is the index of the row just added: if the grid had two rows, the count becomes
            // three and the index is two.
            var row = ExistingUserDetailsGrid.RowDefinitions.Count - 1;
            Grid.SetRow(bulletImage, row);

            var labelTile = new cLabel()
            {
                Text = detail
            };
            labelTile.SetDynamicResource(VisualElement.StyleProperty, "BodyStyle");

            Grid.SetRow(labelTile, row);
            // The bullet keeps the default column 0, and the text goes beside it in column 1.
            Grid.SetColumn(labelTile, 1);

            ExistingUserDetailsGrid.Children.Add(bulletImage);
            ExistingUserDetailsGrid.Children.Add(labelTile);
        }

        #endregion

        #region Handle URLs

        public DisplayURLInBrowserPageHelper UrlHelper
        {
            get
            {
                // The helper is created on first access and the same instance is returned
                // afterwards.
                return _urlHelper ?? (_urlHelper = new DisplayURLInBrowserPageHelper());
            }
        }

        #endregion
    }
}
