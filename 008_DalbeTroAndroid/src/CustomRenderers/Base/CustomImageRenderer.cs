/*
 * Detaches an image's Source while the image is invisible and puts it back when the image becomes
 * visible again. _imageSource holds the last source seen. Both handlers change Source before
 * calling base, so base acts on the adjusted value.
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
    public class CustomImageRenderer : ImageRenderer
    {
        /// <summary>
        /// Holds the source to restore when the image becomes visible; it stays null until an
        /// element is attached.
        /// </summary>
        private Xamarin.Forms.ImageSource _imageSource;

        public CustomImageRenderer(Context context) : base(context) { }

        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.Image> e)
        {
            // If the image is hidden when attached, its source is cached and then cleared before
            // base renders it.
            if (e.NewElement != null)
            {
                _imageSource = e.NewElement.Source;
                if (!e.NewElement.IsVisible)
                {
                    e.NewElement.Source = null;
                }
            }
            base.OnElementChanged(e);
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Clearing Source below raises a Source change again; on that pass the image is
            // invisible with a null source, so no branch matches and the cache is kept.
            if (e.PropertyName == Xamarin.Forms.Image.IsVisibleProperty.PropertyName
                || e.PropertyName == Xamarin.Forms.Image.SourceProperty.PropertyName)
            {
                // Restores the source only when visibility turns on and nothing has replaced the
                // null source in the meantime.
                if (this.Element.IsVisible && this.Element.Source == null
                    && e.PropertyName == Xamarin.Forms.Image.IsVisibleProperty.PropertyName)
                {
                    this.Element.Source = _imageSource;
                }
                else if (this.Element.IsVisible)
                {
                    // A new source set while visible becomes the value to restore later.
                    _imageSource = this.Element.Source;
                }
                else if (!this.Element.IsVisible && this.Element.Source != null)
                {
                    // A source set while invisible is cached and then cleared at once, so it first
                    // shows when the image becomes visible.
                    _imageSource = this.Element.Source;
                    this.Element.Source = null;
                }
            }
            base.OnElementPropertyChanged(sender, e);
        }
    }
}
