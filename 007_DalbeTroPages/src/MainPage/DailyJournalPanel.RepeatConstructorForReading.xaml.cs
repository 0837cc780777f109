/*
 * Code-behind for a Grid panel whose layout comes entirely from its compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using DalbeTro.Common.CustomControls.Base;
using DalbeTro.Common.CustomControls;
using DalbeTro.Pages.MainPage.Parts;
using FenraVel.Resx.BabyCare.Reading;
using FenraVel.Resx.Shared;
using DalbeTro.Common.Resources.Converters;
using FenraVel.Common.Services;

namespace DalbeTro.Pages.MainPage
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DailyJournalPanel : Grid
    {
        public DailyJournalPanel()
        {
            // Builds the children declared in the XAML; without this call the panel stays empty
            // and any x:Name fields remain null.
            InitializeComponent();
        }
    }
}
