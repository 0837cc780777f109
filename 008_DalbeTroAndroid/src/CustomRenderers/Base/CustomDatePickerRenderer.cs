using System;
using Android.Content;
using DalbeTro.Android.RendererHelpers;
using FenraVel.Common.PCL.Common;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using App = Xamarin.Forms.Application;
using FenraVel.Common.PCL.Common.Helpers;
using Android.Text;
using Android.App;
using Exception = System.Exception;
using Java.Lang;
using System.ComponentModel;
using DalbeTro.Common.CustomControls.Base;
using FenraVel.Common.PCL.Contracts;
using Android.Content.Res;
using Android.Graphics.Drawables;
using Button = Android.Widget.Button;
using Android.Views.InputMethods;
using Android.Views;

namespace DalbeTro.Android.CustomRenderers.Base
{
    /// <summary>
    /// Date picker that can show an empty field for a CustomDatePicker marked IsNull, and forces
    /// redraws after selection.
    /// </summary>
    public class CustomDatePickerRenderer : DatePickerRenderer
    {
        public CustomDatePickerRenderer(Context context) : base(context) { }
        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.DatePicker> e)
        {
            base.OnElementChanged(e);
            CustomSetTime();
            if (this.Control != null)
            {
                this.Control.RemovePadding();
            }
        }
        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            if (e.PropertyName == Xamarin.Forms.DatePicker.DateProperty.PropertyName)
            {
                CustomSetTime();
            }
        }

        private void CustomSetTime()
        {
            // The cast assumes every element here is a CustomDatePicker; any other DatePicker
            // throws.
            if (((CustomDatePicker)this.Element).IsNull && !string.IsNullOrWhiteSpace(this.Control.Text))
            {
                this.Control.Text = "";
            }
            else
            {
                // Overwrites the base text with the device short date format on every Date change.
                this.Control.Text = this.Element.Date.ToDeviceShortDateString();
            }

        }

        protected override DatePickerDialog CreateDatePickerDialog(int year, int month, int day)
        {
            if(this.Context == null)
            {
                // Returning null means no dialog is shown.
                return null;
            }
            // DatePickerDialog months are zero-based, so year, month and day are passed through as
            // the base supplied them.
            DatePickerDialog dialog = new DatePickerDialog(this.Context, (o, e) =>
            {
                Element.Date = e.Date;
                ((IElementController)Element).SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, false);
            }, year, month, day);

            // Falls back to the app's own localized label when the system string can't be read.
            dialog.SetButton((int)DialogButtonType.Positive, this.Context?.Resources?.GetString(global::Android.Resource.String.Ok) ?? FenraVel.Resx.Shared.Locale_Shared.OkButtonLabel, OnOk);
            dialog.SetButton((int)DialogButtonType.Negative, this.Context?.Resources?.GetString(global::Android.Resource.String.Cancel) ?? FenraVel.Resx.Shared.Locale_Shared.AppBar_Cancel, OnCancel);

            return dialog;
        }
        private void OnCancel(object sender, DialogClickEventArgs e)
        {
            this.Element?.Unfocus();
        }

        void OnOk(object sender, DialogClickEventArgs e)
        {
            if (this.Element == null)
            {
                // For some reason when the dialog is showing and home button is pressed
                // the app crashes on resume saying element is null here. just check for null for now. 
                return;
            }
            // Reads the picker directly because the positive button replaces the dialog's date-set
            // callback.
            var dpDialog = sender as DatePickerDialog;
            DateTime selected = dpDialog.DatePicker.DateTime;

            // This is a workaround for Android issues with formatting of DatePicker when using MM/dd/yyyy.
            // Xamarin.Forms doesn't attempt a redraw when setting Element.Date to the same value (this case isNullDate).
            // To overcome this we're setting an proxy non-null value, causing the native control to redraw formatting.
            if (selected == this.Element.Date)
                this.Element.Date = selected.AddDays(1);

            this.Element.Date = selected;
            this.Element.Unfocus();
        }
    }
}
