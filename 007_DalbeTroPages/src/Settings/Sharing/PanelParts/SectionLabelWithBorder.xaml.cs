/*
 * A bordered Frame around a XAML label whose text callers set through a write-only property.
 */
using DalbeTro.Common;
using DalbeTro.Common.CustomControls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DalbeTro.Pages.Settings.Sharing.PanelParts
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SectionLabelWithBorder : Frame
    {
        public SectionLabelWithBorder()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Write-only; forwards to SectionLabel, which exists only after InitializeComponent has
        /// run.
        /// </summary>
        public string Text {set{this.SectionLabel.Text = value;}}
    }
}
