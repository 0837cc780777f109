using FenraVel.Common.PCL.ViewModels;
using DalbeTro.Common;
using DalbeTro.Common.CustomControls;
using DalbeTro.Common.CustomControls.Base;
using DalbeTro.Controls;
using DalbeTro.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DalbeTro.Pages.Settings
{
    public partial class PurchaseAnUpgradePage : cBasePage
    {
    }
}
