/*
 * Tints a switch's thumb and track from its toggled state. When on, the thumb uses the current
 * colour set's Primary and the track uses the same colour at 40% alpha; when off, they are light
 * gray and gray. The tint is applied when the element is attached and each time IsToggled changes.
 */
using System;
using System.ComponentModel;
using Android.Content;
using Android.Graphics;
using DalbeTro.Android;
using DalbeTro.Android.CustomRenderers.Base;
using DalbeTro.ThemeResources;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xamarin.Forms.Platform.Android.AppCompat;
using FenraVel.Common.Services;

namespace DalbeTro.Android.CustomRenderers.Base
{
    public class CustomSwitchRenderer : Xamarin.Forms.Platform.Android.AppCompat.SwitchRenderer
    {
        public CustomSwitchRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Switch> e)
        {
            base.OnElementChanged(e);
            if (Control == null || Element == null) return;

            UpdateCheckedColor(Element.IsToggled);
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            if (e.PropertyName == Switch.IsToggledProperty.PropertyName)
            {
                if (Control != null)
                {
                    UpdateCheckedColor(Element.IsToggled);
                }
            }
        }

        private void UpdateCheckedColor(bool isChecked)
        {
            // A zero handle means the Java object behind the control or its thumb drawable is
            // gone, so tinting is skipped instead of calling into a released object.
            if (Control == null || Control.Handle == IntPtr.Zero || Control.ThumbDrawable == null || Control.ThumbDrawable.Handle == IntPtr.Zero) return;

            try
            {
                if (isChecked)
                {
                    Control.ThumbDrawable.SetColorFilter(ColorResourceManager.CurrentColorSet.Primary.ToAndroid(), PorterDuff.Mode.SrcAtop);
                    Control.TrackDrawable.SetColorFilter(ColorResourceManager.CurrentColorSet.Primary.MultiplyAlpha(0.4).ToAndroid(), PorterDuff.Mode.SrcAtop);
                }
                else
                {
                    Control.ThumbDrawable.SetColorFilter(Xamarin.Forms.Color.LightGray.ToAndroid(), PorterDuff.Mode.SrcAtop);
                    Control.TrackDrawable.SetColorFilter(Xamarin.Forms.Color.Gray.ToAndroid(), PorterDuff.Mode.SrcAtop);
                }
            }
            catch (Exception ex)
            {
                // A failure while tinting is reported as a known error, and the switch keeps its
                // previous colours.
                GlobalServices.Analytics.TrackKnownErrorEvent("Android." + nameof(UpdateCheckedColor), ex);
            }
        }

    }
}
