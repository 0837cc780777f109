/*
 * Renders a Forms editor with the AppCompat editor renderer and strips the native control's
 * padding. When the element is a cEditor with HideUnderline true, it makes the background
 * transparent, which hides the underline drawn by the EditText background. This runs at attach and
 * again whenever HideUnderline changes.
 */
using System;
using Android.Content;
using DalbeTro.Android.RendererHelpers;
using FenraVel.Common.PCL.Common;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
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
using Android.Views;

namespace DalbeTro.Android.CustomRenderers.Base
{
    public class CustomEditorRenderer : EditorAppCompatRenderer
    {
        public CustomEditorRenderer(Context context) : base(context) { }

        protected override void OnElementChanged(ElementChangedEventArgs<Editor> e)
        {
            base.OnElementChanged(e);
            // No adjustment is made until both the native control and the element exist.
            if (this.Control == null || this.Element == null)
            {
                return;
            }

            RefreshUnderline();
            this.Control.RemovePadding();
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            if (e.PropertyName == cEditor.HideUnderlineProperty.PropertyName)
            {
                RefreshUnderline();
            }
        }

        private void RefreshUnderline()
        {
            // The cast requires the element to be a cEditor. Only true acts here; false leaves the
            // current background as it is.
            if (((cEditor)this.Element).HideUnderline == true)
            {
                this.Control?.SetBackgroundColor(global::Android.Graphics.Color.Transparent);
            }
        }
    }
}
