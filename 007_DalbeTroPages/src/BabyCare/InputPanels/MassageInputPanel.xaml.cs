/*
 * Scrollable massage input panel whose constructor checks app settings for whether massage is
 * listed among activities that hide mood, then builds its XAML content.
 */
using System;
using System.Linq;
using DalbeTro.Common;
using FenraVel.Common.PCL.Common;
using DalbeTro.Common.CustomControls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using FenraVel.Common.PCL.ViewModels.BabyCare;

namespace DalbeTro.Pages.BabyCare.InputPanels
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MassageInputPanel : ScrollView
    {
        public bool IsMoodHidden { get; }

        public MassageInputPanel()
        {
            IsMoodHidden = FenraVel.Common.Services.GlobalSettings.AppSettings.ActivitiesToHideMood.Contains(FenraVel.Contracts.Services.Stores.ApplicationSettings.ValidMenuItems.Massage);

            // Runs after IsMoodHidden is set, so XAML initialization sees its final value.
            InitializeComponent();
        }
    }
}
