using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using FenraVel.Common.PCL.Models;

namespace DalbeTro.Pages.Settings.AppStore.Parts
{
    [XamlFilePath("Pages\\Settings\\AppStore\\Parts\\CopyItemsView.xaml")]
    public partial class CopyItemsView : ContentView
    {
    }
}
