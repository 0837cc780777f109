/*
 * Help page code-behind that logs a page-navigation analytics event on construction and exposes a
 * command that opens its string parameter as a URL through the device service.
 */
using Syncfusion.XForms.Border;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using FenraVel.Common.Services;

using ParentResx = FenraVel.Resx.Settings.Help.Locale_Help_Videos;

using DalbeTro.Common;
using DalbeTro.Common.CustomControls;
using DalbeTro.Common.CustomControls.Base;

namespace DalbeTro.Pages.Settings.Help
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HelpVideosPage : cBasePage
    {
        public HelpVideosPage()
        {
            InitializeComponent();

            GlobalServices.Analytics.TrackPageNavigation("Help-Videos");
        }

        /// <summary>
        /// Expression-bodied, so each read creates a new Command wrapping PlayVideo.
        /// </summary>
        public Command<string> PlayVideoCommand => new Command<string>(PlayVideo);

        void PlayVideo(string url)
        {
            GlobalServices.DeviceInfoService.NavigateToUrl(url);
        }
    }
}
