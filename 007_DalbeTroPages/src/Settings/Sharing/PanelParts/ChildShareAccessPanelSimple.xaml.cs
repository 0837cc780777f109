/*
 * A setting-row picker variant of the child share-access panel, whose code only loads its XAML
 * layout.
 */
using FenraVel.Common.PCL.Models.Enums.Setting.Sharing;
using FenraVel.Common.PCL.ViewModels.Settings.Sharing;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using GalaSoft.MvvmLight.Command;
using DalbeTro.Pages.Settings.Common;

namespace DalbeTro.Pages.Settings.Sharing.PanelParts
{
    public partial class ChildShareAccessPanelSimple : SettingRowPicker
    {
        public ChildShareAccessPanelSimple()
        {
            // This builds the row's controls from the compiled XAML markup.
            InitializeComponent();
        }
    }
}
