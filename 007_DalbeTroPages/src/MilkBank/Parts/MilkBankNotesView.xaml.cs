/*
 * A Grid whose content is declared in XAML and compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DalbeTro.Pages.MilkBank.Parts
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MilkBankNotesView : Grid
    {
        public MilkBankNotesView()
        {
            // Builds the XAML-declared children into this grid.
            InitializeComponent();
        }
    }
}
