using Xamarin.Forms;

namespace DalbeTro.Common.CustomControls
{
    public class AdBanner : ContentView
    {
        public const int DefaultHeight = 50;

        public AdBanner()
        {
            // Fixed height comes from the public constant, so any code reading DefaultHeight stays
            // in step with this request.
            this.HeightRequest = DefaultHeight;
        }

        /// <summary>
        /// Where the banner is located in the screen.
        /// </summary>
        public BannerLocationEnum Location { get; set; }
    }
}
