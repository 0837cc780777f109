using FenraVel.Resx;
using FenraVel.Resx.Health.MedicineCabinet;
using DalbeTro.Common;
using DalbeTro.Common.CustomControls.Base;
using DalbeTro.Common.CustomControls.ReferenceData;
using Xamarin.Forms;

namespace DalbeTro.Pages.Health.InputPanels
{
    /// <summary>
    /// Panel control for managing the form inputs for a MedicineCabinet entity.
    /// </summary>
    public partial class MedicineCabinetInputPanel : ScrollView
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="MedicineCabinetInputPanel"/> class.
        /// </summary>
        public MedicineCabinetInputPanel()
        {
            // Builds the controls declared in the XAML. Named fields such as Medication stay null
            // until this call returns.
            InitializeComponent();
        }
    }
}
