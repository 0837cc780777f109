using DalbeTro.Common.CustomControls.Base;
using Xamarin.Forms.Xaml;

namespace DalbeTro.Pages.Settings.Main
{
    /// <summary>
    /// The activity settings opened from the main settings page: each switch writes its
    /// application setting, which stores itself when set.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ActivitySettingsPage : cBasePage
    {
        public ActivitySettingsPage()
        {
            InitializeComponent();
        }
    }
}
