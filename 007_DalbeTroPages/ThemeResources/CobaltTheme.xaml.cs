/*
 * Loads the XAML-defined Cobalt resource dictionary; its resources exist only after
 * InitializeComponent runs.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DalbeTro.ThemeResources
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CobaltTheme : ResourceDictionary
    {
        public CobaltTheme()
        {
            InitializeComponent();
        }
    }
}
