/*
 * Scrollable doctor-visit input panel that flags whether mood input is hidden for doctor visits
 * and enlarges the visit-type button group on iOS.
 */
using System;
using Xamarin.Forms;
using FenraVel.Common.Services;

namespace DalbeTro.Pages.Health.InputPanels
{
    public partial class DoctorVisitInputPanel : ScrollView
    {
        #region Resources

        public bool IsMoodHidden { get; set; }

        #endregion

        #region Constructor

        public DoctorVisitInputPanel()
        {
            // Set before InitializeComponent, so the flag already holds its value while the XAML
            // is loaded.
            IsMoodHidden = GlobalSettings.AppSettings.ActivitiesToHideMood.Contains(FenraVel.Contracts.Services.Stores.ApplicationSettings.ValidMenuItems.DoctorVisit);

            InitializeComponent();

            // Comes after InitializeComponent because DoctorVisitTypeButtonGroup is only created
            // by loading the XAML.
            if (Device.RuntimePlatform == "iOS")
            {
                DoctorVisitTypeButtonGroup.HeightRequest = 80;
            }
        }

        #endregion
    }
}
