/*
 * Scrollable input panel whose content is defined in the paired XAML and built when the panel is
 * constructed.
 */
using DalbeTro.Common;
using DalbeTro.Common.CustomControls;
using DalbeTro.Common.CustomControls.ReferenceData;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DalbeTro.Pages.DailyActivities.InputPanels
{
    public partial class SolidFoodFeedingInputPanel : ScrollView
    {
        public SolidFoodFeedingInputPanel()
       {
            // Named XAML elements stay unset until this call returns.
            InitializeComponent();
        }
    }
}
