/*
 * Code-behind for a dictionary of shared activity-history resources; the constructor loads its
 * compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DalbeTro.Pages.Base
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ActivityHistorySharedResources : ResourceDictionary
    {
        public ActivityHistorySharedResources()
        {
            InitializeComponent();
        }
    }
}
