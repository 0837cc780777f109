/*
 * Gives the GlancePanel grid a parameterless constructor that builds its children from the XAML
 * markup.
 */
using Syncfusion.XForms.Buttons;
using FenraVel.Common.PCL.Models.Enums;
using FenraVel.Common.Services;
using FenraVel.Resx.DailyActivity;
using FenraVel.Resx.Main;

using DalbeTro.Common.CustomControls;
using DalbeTro.Common.CustomControls.Base;
using DalbeTro.Pages.MainPage.Parts;

using Xamarin.Forms;

namespace DalbeTro.Pages.MainPage
{
    public partial class GlancePanel : Grid
    {
        public GlancePanel ()
        {
            // Named XAML elements stay null until this call loads the markup, so it must run
            // before they are used.
            InitializeComponent ();
        }
    }
}
