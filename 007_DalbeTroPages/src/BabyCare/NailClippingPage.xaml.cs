/*
 * Page whose constructor loads its compiled XAML layout, then runs the inherited PostInit step.
 */
using DalbeTro.Pages.Base;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DalbeTro.Pages.BabyCare
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NailClippingPage : ActivityMaintenancePage
    {
        public NailClippingPage() : base()
        {
            InitializeComponent();
            // Called after InitializeComponent, so the controls built from XAML already exist when
            // it runs.
            PostInit();
        }
    }
}
