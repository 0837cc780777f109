/*
 * Shows a time picker's value in the device's short time format, or an empty field when the
 * CustomTimePicker element reports IsNull, and strips the control's padding. On dispose, it
 * reaches the base renderer's private time dialog through reflection. It detaches the base class's
 * cancel handler, hides and disposes the dialog, and clears the field before the base disposal
 * runs.
 */
using System;
using System.ComponentModel;
using Android.Content;
using Android.OS;
using System.Reflection;
using DalbeTro.Android;
using DalbeTro.Android.CustomRenderers.Base;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xamarin.Forms.Platform.Android.AppCompat;
using FenraVel.Common.PCL.Common.Helpers;

namespace DalbeTro.Android.CustomRenderers.Base
{
    public class CustomTimePickerRenderer : TimePickerRenderer
    {
        private bool _disposed;

        public CustomTimePickerRenderer(Context context) : base(context)
        {

        }

        protected override void OnElementChanged(ElementChangedEventArgs<TimePicker> e)
        {
            base.OnElementChanged(e);
            CustomSetTime();
            if (Control != null) RendererHelper.RemovePadding(Control);
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);

            if (e.PropertyName == TimePicker.TimeProperty.PropertyName)
            {
                CustomSetTime();
            }
        }

        private void CustomSetTime()
        {
            // IsNull takes precedence over Time, and the field is shown empty.
            if (((Common.CustomControls.Base.CustomTimePicker)Element).IsNull)
            {
                Control.Text = "";
                return;
            }

            // The time of day is added to today's date only so it can be formatted with the
            // device's short time pattern.
            Control.Text = DateTime.Today.Add(Element.Time).ToDeviceShortTimeString();
        }

        protected override void Dispose(bool disposing)
        {
            // The flag is set before the cleanup, so a second Dispose call does nothing.
            if (disposing && !_disposed)
            {
                var dialogFieldInfo = GetTimePickerDialogField();
                var timePickerDialog = dialogFieldInfo?.GetValue(this) as global::Android.App.TimePickerDialog;
                _disposed = true;

                if (timePickerDialog != null)
                {
                    if ((int)Build.VERSION.SdkInt >= 21)
                    {
                        MethodInfo onCancelButtonClickedMI = GetOnCancelButtonClicked();
                        if (onCancelButtonClickedMI != null)
                        {
                            // A delegate built for the same method on this same instance compares
                            // equal to the subscribed handler. Removing it therefore detaches the
                            // base class's cancel handler.
                            if (Delegate.CreateDelegate(typeof(EventHandler), this, onCancelButtonClickedMI) is EventHandler onCancelButtonClicked)
                            {
                                timePickerDialog.CancelEvent -= onCancelButtonClicked;
                            }
                        }
                    }

                    timePickerDialog.Hide();
                    timePickerDialog.Dispose();
                    // The private field is cleared, so the renderer no longer holds the disposed
                    // dialog.
                    dialogFieldInfo.SetValue(this, null);
                }

                base.Dispose(disposing);
            }
        }

        /// <summary>
        /// Walks from the runtime type up through its base types and returns the first private
        /// instance field named _dialog, or null when no type declares one.
        /// GetOnCancelButtonClicked searches for its method the same way.
        /// </summary>
        private FieldInfo GetTimePickerDialogField()
        {
            Type rendererType = GetType();
            FieldInfo fieldInfo = null;

            while (rendererType != null)
            {
                fieldInfo = rendererType.GetField("_dialog", BindingFlags.NonPublic | BindingFlags.Instance);

                if (fieldInfo != null)
                {
                    break;
                }

                rendererType = rendererType.BaseType;
            }

            return fieldInfo;
        }

        private MethodInfo GetOnCancelButtonClicked()
        {
            Type rendererType = GetType();
            MethodInfo methodInfo = null;

            while (rendererType != null)
            {
                methodInfo = rendererType.GetMethod("OnCancelButtonClicked", BindingFlags.NonPublic | BindingFlags.Instance);

                if (methodInfo != null)
                {
                    break;
                }

                rendererType = rendererType.BaseType;
            }

            return methodInfo;
        }
    }
}
