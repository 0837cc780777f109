using FenraVel.Common.PCL.Models;
using FenraVel.Common.PCL.ViewModels.Settings.AppStore;
using FenraVel.Common.Services;
using DalbeTro.Common.CustomControls.Base;
using DalbeTro.Pages.Settings.AppStore;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DalbeTro.Pages.Settings.AppStore
{
    [XamlFilePath("Pages\\Settings\\AppStore\\ProductUpgradePageTest.xaml")]
    public partial class ProductUpgradePageTest : cBasePage
    {
    }
}
