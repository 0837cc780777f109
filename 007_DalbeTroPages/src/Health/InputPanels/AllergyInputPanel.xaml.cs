/*
 * A scrollable panel whose content is declared in its paired XAML, which is compiled at build
 * time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using FenraVel.Common.PCL.Common;
using DalbeTro.Common.CustomControls.Base;

using DalbeTro.Common;

namespace DalbeTro.Pages.Health.InputPanels
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AllergyInputPanel : ScrollView
    {
        public AllergyInputPanel()
        {
            // Builds the XAML-declared children; without this call the panel shows nothing.
            InitializeComponent();
        }
    }
}
