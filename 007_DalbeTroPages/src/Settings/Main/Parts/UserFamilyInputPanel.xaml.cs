/*
 * Code-behind for a StackLayout panel whose content is defined in XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DalbeTro.Pages.Settings.Main.Parts
{
    public partial class UserFamilyInputPanel : StackLayout
    {
        public UserFamilyInputPanel()
        {
            // Builds the child views declared in the paired XAML.
            InitializeComponent();
        }
    }
}
