using Syncfusion.SfPopupLayout.XForms;
using FenraVel.Common.PCL.Models.Service;
using FenraVel.Common.PCL.ViewModels;
using DalbeTro.Common;
using DalbeTro.Common.CustomControls;
using DalbeTro.Common.CustomControls.Base;
using DalbeTro.Common.Pages;
using DalbeTro.Common.Pages.Base;
using DalbeTro.Controls;
using DalbeTro.Controls.Software;
using DalbeTro.Helpers;
using DalbeTro.Pages.Children.ChildJournalPopups;
using DalbeTro.Pages.Controls.ConfigurationBuilder;
using DalbeTro.Pages.Controls.ConfigurationBuilder.Base;
using DalbeTro.Pages.DailyInsights.Procedures;
using DalbeTro.Resources;
using DalbeTro.Token.Images;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DalbeTro.Pages.Settings
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PurchaseAnUpgradePage : cBasePage
    {
    }
}
