/*
 * Gives the XAML-compiled PumpingList view a parameterless constructor that loads its markup.
 */
namespace DalbeTro.Pages.Reporting.ActivityDetailParts
{
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PumpingList
    {
        public PumpingList()
        {
            // Named elements from the XAML stay null until this call runs.
            this.InitializeComponent();
        }
    }
}
