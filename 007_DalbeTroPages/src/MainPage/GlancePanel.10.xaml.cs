using FenraVel.Common.PCL.Models;
using FenraVel.Common.PCL.ViewModels;
using FenraVel.Common.Services;
using DalbeTro.Common;
using DalbeTro.Common.CustomControls.Base;
using DalbeTro.Pages.MainPage.Parts;
using FenraVel.Resx.Main;
using FenraVel.Resx.Reporting;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DalbeTro.Pages.MainPage
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GlancePanel : Grid
    {
        public GlancePanel()
        {
            // InitializeComponent must run first, because it builds the XAML tree and its
            // resources, including the health item data template; the setup calls below would
            // otherwise find none of them.
            InitializeComponent();

            // Binding context is set before UI and logic setup so those steps run against it.
            SetupBindingContext();
            SetupUi();
            SetupLogic();
        }
    }
}
