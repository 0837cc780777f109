/*
 * Backs a XAML resource dictionary whose markup is compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DalbeTro.Pages.Reporting.ActivityStatsParts.Base
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class StatResources : ResourceDictionary
    {
        /// <summary>
        /// InitializeComponent fills the dictionary from its XAML; without it the dictionary stays
        /// empty.
        /// </summary>
        public StatResources() { InitializeComponent(); }
    }
}
