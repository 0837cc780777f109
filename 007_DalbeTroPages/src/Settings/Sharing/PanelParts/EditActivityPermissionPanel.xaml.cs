/*
 * Code-behind for a XAML-declared SettingRowPicker that adds no behavior beyond loading its
 * markup.
 */
using DalbeTro.Pages.Settings.Common;

namespace DalbeTro.Pages.Settings.Sharing.PanelParts
{
    public partial class EditActivityPermissionPanel : SettingRowPicker
    {
        public EditActivityPermissionPanel()
        {
            // Builds the controls declared in the XAML; without this call the panel stays empty.
            InitializeComponent();
         }
    }
}
