/*
 * Resource dictionary that loads its compiled XAML content when constructed.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DalbeTro.Pages.Settings.Common
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SettingsCommonResources : ResourceDictionary
    {
        public SettingsCommonResources()
        {
            InitializeComponent();
        }
    }
}
