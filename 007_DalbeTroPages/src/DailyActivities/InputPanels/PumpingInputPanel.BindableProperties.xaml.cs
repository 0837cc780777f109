/*
 * Registers a bindable property on this scrolling input panel so that a pumping timer object can
 * be bound to it from XAML or code.
 */
using FenraVel.Models.Controls;
using FenraVel.Resx;
using DalbeTro.Common.CustomControls;
using DalbeTro.Common.Resources;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DalbeTro.Pages.DailyActivities.InputPanels
{
    public partial class PumpingInputPanel : ScrollView
    {
        #region "Properties"

        /// <summary>
        /// The binding is two-way by default, so a timer assigned on the panel also flows back to
        /// the bound source. The default is null, so the panel holds no timer until one is bound or
        /// set.
        /// </summary>
        public static readonly BindableProperty BP_PumpingTimerProperty = BindableProperty.Create("BP_PumpingTimer", typeof(PumpingTimer), typeof(PumpingInputPanel), null,
                                                                                              defaultBindingMode: BindingMode.TwoWay);

        #endregion

    }
}
