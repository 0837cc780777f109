/*
 * Declares a Xamarin.Forms content view whose constructor builds its layout from the XAML markup
 * compiled with it.
 */
using DalbeTro.Common.CustomControls;
using DalbeTro.Common.CustomControls.Base;
using DalbeTro.ThemeResources;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using DalbeTro.Common;

namespace DalbeTro.Pages.Settings.AppStore.Parts
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CopyItemsView : ContentView
    {
        public CopyItemsView()
        {
            // Builds the child elements declared in the XAML; without this call the view stays
            // empty.
            InitializeComponent();
        }
    }
}
