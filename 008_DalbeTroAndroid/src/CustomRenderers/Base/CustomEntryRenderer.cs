/*
 * Renders a Forms entry that selects all text on focus, strips native padding and may replace the
 * input type. The cEntry Name flag forces capitalised-word text input. Otherwise, on devices whose
 * manufacturer matches ManufacturerSamsung, a Numeric keyboard becomes decimal number input. The
 * same manufacturer check swaps the digits key listener for one that accepts only digits and the
 * locale's decimal separator.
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
using Java.Text;
using Android.Text.Method;

namespace DalbeTro.Android.CustomRenderers.Base
{
    public class CustomEntryRenderer : EntryRenderer
    {
        /// <summary>
        /// Build.Manufacturer is lower-cased with the invariant culture before it is compared, so
        /// the case of the reported name does not matter.
        /// </summary>
        private const string ManufacturerSamsung = "samsung";

        public CustomEntryRenderer(Context context) : base(context) { }
        protected override void OnElementChanged(ElementChangedEventArgs<Entry> e)
        {
            base.OnElementChanged(e);
            if (this.Control == null || this.Element == null)
            {
                return;
            }

            this.Control.SetSelectAllOnFocus(true);

            // The cast requires the element to be a cEntry.
            var entry = ((cEntry)this.Element);
            // Name replaces the whole input type with text input that capitalizes each word, so it
            // takes priority over a numeric keyboard.
            if (entry.CustomKeyboardFlags == CustomKeyboardFlags.Name)
            {
                // This assignment replaces the whole input type, so a Numeric keyboard set on the
                // same entry has no effect.
                this.Control.InputType = global::Android.Text.InputTypes.ClassText
                    | global::Android.Text.InputTypes.TextFlagCapWords;
            }
            else if (entry.Keyboard == Keyboard.Numeric
                && global::Android.OS.Build.Manufacturer.ToLowerInvariant() == ManufacturerSamsung)
            {
                // No signed flag is set, so this input type accepts a decimal point but no minus
                // sign.
                this.Control.InputType = global::Android.Text.InputTypes.ClassNumber
                    | global::Android.Text.InputTypes.NumberFlagDecimal;
            }
            this.Control.RemovePadding();
        }

        /// <summary>
        /// The base renderer asks for this listener to decide which characters numeric input
        /// accepts.
        /// </summary>
        protected override NumberKeyListener GetDigitsKeyListener(global::Android.Text.InputTypes inputTypes)
        {
            if (global::Android.OS.Build.Manufacturer.ToLowerInvariant() == ManufacturerSamsung)
            // https://stackoverflow.com/questions/18941222/weird-behaviour-of-edittext-inputtype-numberdecimal-only-on-samsung-phones-i
            // Samsung localization doesn't work as expected.
            {
                // The separator follows the current locale. With a comma separator, the accepted
                // set is "0123456789,", so typing a dot is blocked.
                char separator = Java.Text.DecimalFormatSymbols.Instance.DecimalSeparator;
                return DigitsKeyListener.GetInstance("0123456789" + separator);
            }

            // Devices from any other manufacturer keep the base listener.
            return base.GetDigitsKeyListener(inputTypes);
        }
    }
}
