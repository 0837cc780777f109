using System;
using static DalbeTro.Common.Constants;
using DalbeTro.Common.CustomControls;
using DalbeTro.Common.CustomControls.Base;
using DalbeTro.Common.CustomControls.Buttons;
using FenraVel.Resx.Settings.Marketing;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using FenraVel.Common.PCL.ViewModels.Settings.Marketing;
using FenraVel.Models.Setting.Marketing;
using FenraVel.Models.Enums.Marketing;
using DalbeTro.ThemeResources;

namespace DalbeTro.Pages.Settings.Marketing
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MarketingMessagePage : cBasePage
    {
        public MarketingMessagePage(MarketingMessageViewModel viewModel)
        {
            InitializeComponent();

            // track navigation
            FenraVel.Common.Services.GlobalServices.Analytics.TrackPageNavigation("MarketingMessage");

            // Set before building sections so the bound title resolves from the same view model
            // used for the buttons.
            this.BindingContext = viewModel;
            // Shown: the message counts as read, kept and synced like a button tap.
            FenraVel.Common.Services.GlobalServices.LongRunningTaskService.Run(viewModel.MarkMessageAsRead());

            // build the display with the sections
            foreach (MessageSection section in viewModel.Message.Sections)
            {
                // Sections with blank content still get their button, so a section can be a button
                // alone.
                if (!string.IsNullOrWhiteSpace(section.Content))
                {
                    // create and configure a label for the content text
                    Label LbContentText;
                    if (section.IsContentHtml)
                    {
                        LbContentText = new LabelHtml.Forms.Plugin.Abstractions.HtmlLabel();
                        // The style is looked up by key from the page resources; a missing key
                        // yields a null style rather than an exception.
                        LbContentText.Style = this.Resources["HtmlLabelStyle"] as Style;
                    }
                    else
                    {
                        LbContentText = new cLabel();
                        LbContentText.FontSize = FontSize.Large;
                    }

                    LbContentText.Text = section.Content;
                    LbContentText.Margin = new Thickness(0, 22, 0, 18);
                    LayoutRoot.Children.Add(LbContentText);
                }

                // create and configure the button
                var buttonText = GetButtonLabelForSection(section);

                // An empty string means the button type is unrecognised and no custom title was
                // given, so the section gets text only; a null CustomTitle already returned
                // null-free text unless the type is Custom.
                if (buttonText != String.Empty)
                {
                    var button = new ButtonPrimary();
                    button.Text = buttonText;
                    // Every button shares the view model command; the section passed as parameter
                    // tells the command which action to run.
                    button.Command = viewModel.SectionButtonTappedCommand;
                    button.CommandParameter = section;
                    // The cast requires this resource to exist and hold a double, otherwise
                    // construction throws.
                    button.HeightRequest = (double)Application.Current.Resources["MainCTAButtonRequestHeight"];
                    button.HasShadow = false;
                    button.Margin = new Thickness(1, 12, 0, 7);

                    // Configure Go Premium CTA
                    if (section.ButtonType == ButtonTypeEnum.ViewUpgrades)
                    {
                        // The same colour drives both the gradient and the shadow so the upgrade
                        // button stays visually consistent, although HasShadow is off above.
                        Color shadowColor = Color.FromHex("#007320");
                        button.Background = ColorResourceManager.CreateGradientLinearBrush(shadowColor);
                        button.ShadowColor = shadowColor;
                    }

                    // Remove spacing for iOS CTA
                    if (section.ButtonType == ButtonTypeEnum.ReviewApp && Xamarin.Forms.Device.RuntimePlatform == Xamarin.Forms.Device.iOS) {
                        button.CharacterSpacing = 0;
                    }

                    LayoutRoot.Children.Add(button);
                }
            }
        }

        private String GetButtonLabelForSection(MessageSection section)
        {
            // first check if a custom text was provided first before looking up the ButtonType
            if (section.CustomTitle != null)
            {
                return section.CustomTitle;
            }

            switch (section.ButtonType)
            {
                case ButtonTypeEnum.ReviewApp:
                    return Locale_MarketingMessagesShared.ReviewApp_ButtonLabel;
                case ButtonTypeEnum.EmailUs:
                    return Locale_MarketingMessagesShared.EmailUs_ButtonLabel;
                case ButtonTypeEnum.NavigateToUrl:
                    // Only reached when CustomTitle is null, so a Custom section without a title
                    // returns null, which differs from String.Empty and still creates a button.
                    return section.CustomTitle;
                case ButtonTypeEnum.ViewUpgrades:
                    return Locale_MarketingMessagesShared.ViewUpgrades_ButtonLabel;
                default:
                    // return string.empty to indicate no label found
                    return string.Empty;
            }
        }

        protected override void OnParentSet()
        {
            base.OnParentSet();

            // defensive check against race condition where OnParentSet is called after ui has been dismissed
            // e.g: user navigates to Premium Upgrades from Marketing message, navigates away back to View Upgrades, and the Marketing message has already been dismissed due to timing
            if (this.Parent == null)
            {
                // note we have to proactively reset this flag so that subsequent invocations of the Premium upgrades page will use the correct tracking sheets
                App.Locator.PurchaseAddOnsViewModel.IsLaunchedFromMarketingMessage = false;
            }
        }
    }
}
