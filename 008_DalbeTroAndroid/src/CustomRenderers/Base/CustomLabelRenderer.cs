/*
 * Renders a Forms label with the AppCompat label renderer and turns off the text view's extra font
 * padding. For a cLabel with DoNotScaleFont set, it pins the text size to FontSize in Dip units
 * after each base handler, so the system font scale does not apply.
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

namespace DalbeTro.Android.CustomRenderers.Base
{
    public class CustomLabelRenderer : LabelAppCompatRenderer
    {
        public CustomLabelRenderer(Context context) : base(context) { }

        protected override void OnElementChanged(ElementChangedEventArgs<Label> e)
        {
            base.OnElementChanged(e);
            UpdateFontSizeAsNeeded();
            // Without the extra font padding, Android reserves no additional space above and below
            // the glyphs, so the label's height is tighter.
            this.Control?.SetIncludeFontPadding(false);
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // A property change that arrives while there is no native control is dropped entirely,
            // including the base handler.
            if(this.Control == null)
            {
                return;
            }
            base.OnElementPropertyChanged(sender, e);
            UpdateFontSizeAsNeeded();
        }

        protected void UpdateFontSizeAsNeeded()
        {
            var TextView = base.Control;
            var element = this.Element as cLabel;

            // For example, FontSize 16 stays 16 dip at a font scale of 1.5, where sp units would
            // give 24.
            if (TextView != null && element != null && element.DoNotScaleFont)
            {
                try
                {
                    TextView.SetTextSize(ComplexUnitType.Dip, (float)element.FontSize);
                }
                catch (System.Exception e)
                {
                    // A failure is reported to analytics and is not thrown.
                    GlobalServices.Analytics.TrackError(e, "Method", "CustomLabelRenderer.UpdateFontSizeAsNeeded");
                }
            }
        }
    }
}
