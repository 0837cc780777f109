/*
 * A scrolling input panel for nail clipping that records once, when built, whether app settings
 * list nail clipping among the activities whose mood is hidden.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using FenraVel.Common.Services;
using FenraVel.Contracts.Services.Stores;

namespace DalbeTro.Pages.BabyCare.InputPanels
{
    public partial class NailClippingInputPanel : ScrollView
    {
        public bool IsMoodHidden { get; }

        public NailClippingInputPanel()
        {
            // Set before InitializeComponent so the flag already holds its value while the XAML
            // layout loads.
            IsMoodHidden = GlobalSettings.AppSettings.ActivitiesToHideMood.Contains(FenraVel.Contracts.Services.Stores.ApplicationSettings.ValidMenuItems.NailClipping);

            this.InitializeComponent();
        }
    }
}
