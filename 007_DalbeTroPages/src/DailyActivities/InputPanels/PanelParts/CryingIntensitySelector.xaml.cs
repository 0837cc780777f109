using FenraVel.Models.Enums.DailyActivities;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DalbeTro.Pages.DailyActivities.InputPanels.PanelParts
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CryingIntensitySelector : FlexLayout
    {
        public CryingIntensitySelector()
        {
            InitializeComponent();
        }

        public CryingIntensityEnum BP_Intensity
        {
            get => (CryingIntensityEnum)GetValue(BP_IntensityProperty);
            set => SetValue(BP_IntensityProperty, value);
        }
        /// <summary>
        /// Starts as Unknown, which none of the four toggles selects; TwoWay by default so a page
        /// binding receives the level the toggles set.
        /// </summary>
        public static readonly BindableProperty BP_IntensityProperty = BindableProperty.Create(nameof(BP_Intensity), typeof(CryingIntensityEnum), typeof(CryingIntensitySelector), CryingIntensityEnum.Unknown, BindingMode.TwoWay);
    }
}
