/*
 * Code-behind for a Grid view whose layout comes entirely from its paired XAML markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DalbeTro.Pages.Settings.Sharing.PanelParts
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PendingShareInviteItem : Grid
    {
        public PendingShareInviteItem()
        {
            // Builds the XAML-declared children; without this call the grid stays empty.
            InitializeComponent();
        }
    }
}
