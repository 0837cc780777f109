/*
 * ScrollView subclass that adds a bindable property for choosing an iOS content inset adjustment
 * mode. It only stores the value; the constructor adds nothing.
 */
using Xamarin.Forms;

namespace DalbeTro.Common.CustomControls.Base
{
    public class cScrollView : Xamarin.Forms.ScrollView
    {
        public static readonly BindableProperty BP_iOSContentInsetAdjustmentBehaviorModeProperty = BindableProperty.Create(nameof(BP_iOSContentInsetAdjustmentBehaviorMode), typeof(ContentInsetAdjustmentBehaviorMode), typeof(cScrollView), null);

        /// <summary>
        /// Typed wrapper over the bindable property, so the value can be set from XAML or a
        /// binding.
        /// </summary>
        public ContentInsetAdjustmentBehaviorMode BP_iOSContentInsetAdjustmentBehaviorMode
        {
            get { return (ContentInsetAdjustmentBehaviorMode)GetValue(BP_iOSContentInsetAdjustmentBehaviorModeProperty); }
            set { SetValue(BP_iOSContentInsetAdjustmentBehaviorModeProperty, value); }
        }

        public cScrollView()
        {
        }

    }
}
