/*
 * Builds the page, then has its family assignment panel refresh its radio buttons.
 */
namespace DalbeTro.Pages.Settings.Sharing.PanelParts
{
    using FenraVel.Resx.Settings.Sharing;

    public partial class ProFamilyAssignmentSharingPage
    {
        public ProFamilyAssignmentSharingPage()
        {
            this.InitializeComponent();
            // Runs after InitializeComponent, which creates the named panel from the markup.
            this.FamilyAssignmentPanel.RefreshRadioButtons();
        }
    }
}
