/*
 * Renders a Forms button through the fast button renderer. When the element is a cButton with
 * DoNotScaleFont set, it pins the native text size to FontSize in Dip units, so the system
 * font-scale setting has no effect on it. The pin is applied again after each base handler runs,
 * so it is the last text size set. Dispose reports an ObjectDisposedException from the base
 * teardown instead of letting it escape.
 */
using System;
using Android.Content;
using DalbeTro.Android.RendererHelpers;
using FenraVel.Common.PCL.Common;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xamarin.Forms.Platform.Android.FastRenderers;
using App = Xamarin.Forms.Application;
using Android.Text;
using Exception = System.Exception;
using System.ComponentModel;
using DalbeTro.Common.CustomControls.Base;
using FenraVel.Common.Services;
using Android.OS;
using Java.Util;
using Java.Lang;
using Class = Java.Lang.Class;
using FenraVel.Common.PCL.Contracts;
using Android.Graphics;
using Android.Util;
using Xamarin.Forms.Internals;
using Android.Graphics.Drawables;
using Button = Android.Widget.Button;
using Dialog = Android.App.Dialog;
using Java.Text;
using Android.Views;
using NativeKeyboard = Android.Views.Keyboard;

namespace DalbeTro.Android.CustomRenderers.Base
{
    public class CustomButtonRenderer : Xamarin.Forms.Platform.Android.FastRenderers.ButtonRenderer
    {
        public CustomButtonRenderer(Context context) : base(context) {}

        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.Button> e)
        {
            base.OnElementChanged(e);
            // Runs after base so the pinned size replaces whatever size the base just applied.
            UpdateFontSizeAsNeeded();
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            UpdateFontSizeAsNeeded();
        }

        protected void UpdateFontSizeAsNeeded()
        {
            var nativeButton = base.Control;
            var element = this.Element as cButton;

            // Any other element type, or DoNotScaleFont false, keeps the base sizing. For example,
            // FontSize 14 stays 14 dip at a user font scale of 1.3, where sp units would give
            // about 18.2.
            if (nativeButton != null && element != null && element.DoNotScaleFont)
            {
                try
                {
                    nativeButton.SetTextSize(ComplexUnitType.Dip, (float)element.FontSize);
                }
                catch (System.Exception e)
                {
                    // A failure is sent to analytics and does not propagate into the
                    // element-change or property-change path.
                    GlobalServices.Analytics.TrackError(e, "Method", "CustomButtonRenderer.UpdateFontSizeAsNeeded");
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            try
            {
                // Only ObjectDisposedException is caught here; any other exception from the base
                // teardown still propagates.
                base.Dispose(disposing);
            }
            catch(ObjectDisposedException e)
            {
                GlobalServices.Analytics.TrackError(e, nameof(CustomButtonRenderer), "Dispose");
                    
                System.Console.WriteLine("CAUGHT EXCEPTION: " + e);
            }
        }
    }
}
