/*
 * Lets tapped type buttons set the bath type on the BathTime bound as the panel's context. Whether
 * mood is hidden is read from app settings once, at construction.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using FenraVel.Common.Services;
using DalbeTro.Common.CustomControls.Buttons;
using DalbeTro.Common.CustomControls;

namespace DalbeTro.Pages.BabyCare.InputPanels
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BathTimeInputPanel : ScrollView
    {
        public bool IsMoodHidden { get; }

        public BathTimeInputPanel()
        {
            // This is set before InitializeComponent, so the value is already there while the XAML
            // loads.
            IsMoodHidden = GlobalSettings.AppSettings.ActivitiesToHideMood.Contains(FenraVel.Contracts.Services.Stores.ApplicationSettings.ValidMenuItems.BathTime);

            InitializeComponent();
        }

        /// <summary>
        /// A parameter that isn't a ButtonSecondary becomes null in the cast and is ignored.
        /// </summary>
        public Command<object> BathTypeButtonTappedCommand => new Command<object>(button => { this.BathTypeButtonTapped(button as ButtonSecondary); });

        private void BathTypeButtonTapped(ButtonSecondary button)
        {
            if (button == null)
                return;

            if (!(BindingContext is FenraVel.Models.BabyCare.BathTime bathTime))
                return;


            // If the button matches none of the three type buttons, the enum's default value
            // remains and is still written.
            var selectedType = default(FenraVel.Models.Enums.BabyCare.BathTimeTypeEnum);

            if (button == this.TypeButtonHeadAndBody)
                selectedType = FenraVel.Models.Enums.BabyCare.BathTimeTypeEnum.HeadAndBody;
            else if (button == this.TypeButtonHead)
                selectedType = FenraVel.Models.Enums.BabyCare.BathTimeTypeEnum.Head;
            else if (button == this.TypeButtonBody)
                selectedType = FenraVel.Models.Enums.BabyCare.BathTimeTypeEnum.Body;

            bathTime.BathType = selectedType;
        }
    }
}
