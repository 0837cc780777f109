/*
 * A popup control built on Syncfusion's SfPopupLayout that exposes its content and behaviour
 * (icon, title and body HTML text, primary and secondary action buttons with commands, a cancel
 * command, close X visibility, size and a destructive-action flag) as one-way bindable properties.
 * The constructor sizes the popup from the application's current main page before loading the
 * XAML, then copies two colour resources from the application into the control's own resources.
 * The two event handlers set the static GlobalSettings.IsPopUpDisplayed flag to true and false
 * respectively, sharing that state with the rest of the app.
 */
using FenraVel.Common.Services;
using System;
using Syncfusion.XForms.PopupLayout;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DalbeTro.Common.CustomControls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CustomPopupView : SfPopupLayout
    {
        #region PopupViewBindableProperty
        /// <summary>
        /// Every property here is OneWay and registered with no validation or change callbacks, so
        /// values flow only from the binding source to the control and nothing in this class reacts
        /// when they change.
        /// </summary>
        public static readonly BindableProperty BP_IconPathProperty = BindableProperty.Create(nameof(BP_IconPath),
            typeof(string),
            typeof(CustomPopupView), null, BindingMode.OneWay, null
            );

        public static readonly BindableProperty BP_BodyHtmlTextProperty = BindableProperty.Create(nameof(BP_BodyHtmlText),
            typeof(string),
            typeof(CustomPopupView), null, BindingMode.OneWay, null
            );

        public static readonly BindableProperty BP_IsBodyHtmlMarginSmallProperty = BindableProperty.Create(nameof(BP_IsBodyHtmlMarginSmall),
            typeof(bool),
            typeof(CustomPopupView), false, BindingMode.OneWay, null
            );

        public static readonly BindableProperty BP_TitleHtmlTextProperty = BindableProperty.Create(nameof(BP_TitleHtmlText),
            typeof(string),
            typeof(CustomPopupView), null, BindingMode.OneWay, null
            );

        /// <summary>
        /// The default label is read from the shared locale resource once, when the static field is
        /// initialized, so later culture changes don't alter this default value.
        /// </summary>
        public static readonly BindableProperty BP_ActionLabelProperty = BindableProperty.Create(nameof(BP_ActionLabel),
            typeof(string),
            typeof(CustomPopupView), FenraVel.Resx.Shared.Locale_Shared.OkButtonLabel, BindingMode.OneWay, null
            );

        public static readonly BindableProperty BP_ActionCommandProperty = BindableProperty.Create(nameof(BP_ActionCommand),
            typeof(Command),
            typeof(CustomPopupView), null, BindingMode.OneWay, null
            );

        public static readonly BindableProperty BP_ShowSecondaryActionButtonProperty = BindableProperty.Create(nameof(BP_ShowSecondaryActionButton),
            typeof(bool),
            typeof(CustomPopupView), false, BindingMode.OneWay, null
            );

        public static readonly BindableProperty BP_SecondaryActionLabelProperty = BindableProperty.Create(nameof(BP_SecondaryActionLabel),
            typeof(string),
            typeof(CustomPopupView), null, BindingMode.OneWay, null
            );

        public static readonly BindableProperty BP_SecondaryActionCommandProperty = BindableProperty.Create(nameof(BP_SecondaryActionCommand),
            typeof(Command),
            typeof(CustomPopupView), null, BindingMode.OneWay, null
            );

        public static readonly BindableProperty BP_CancelCommandProperty = BindableProperty.Create(nameof(BP_CancelCommand),
            typeof(Command),
            typeof(CustomPopupView), null, BindingMode.OneWay, null
            );

        /// <summary>
        /// The field name differs from the registered property name: bindings and XAML must use
        /// BP_ShowCancelXButton. The default is true, so the close X is shown unless it is turned
        /// off.
        /// </summary>
        public static readonly BindableProperty BP_ShowCloseXButtonProperty = BindableProperty.Create(nameof(BP_ShowCancelXButton),
            typeof(bool),
            typeof(CustomPopupView), true, BindingMode.OneWay, null
            );

        /// <summary>
        /// The constructor assigns both size properties before the XAML loads, replacing this
        /// declared default.
        /// </summary>
        public static readonly BindableProperty BP_PopupWidthRequestProperty = BindableProperty.Create(nameof(BP_PopupWidthRequest),
            typeof(double),
            typeof(CustomPopupView), null, BindingMode.OneWay, null
            );

        public static readonly BindableProperty BP_PopupHeightRequestProperty = BindableProperty.Create(nameof(BP_PopupHeightRequest),
            typeof(double),
            typeof(CustomPopupView), null, BindingMode.OneWay, null
            );

        public static readonly BindableProperty BP_IsDestructiveActionProperty = BindableProperty.Create(nameof(BP_IsDestructiveAction),
            typeof(bool),
            typeof(CustomPopupView), false, BindingMode.OneWay, null
            );
        #endregion

        #region Property methods
        /// <summary>
        /// Each wrapper only forwards to GetValue and SetValue on its BindableProperty, so bindings
        /// and styles that set the property directly bypass any logic added to these accessors.
        /// </summary>
        public string BP_IconPath
        {
            get { return (string)GetValue(BP_IconPathProperty); }
            set { SetValue(BP_IconPathProperty, value); }
        }

        public string BP_BodyHtmlText
        {
            get { return (string)GetValue(BP_BodyHtmlTextProperty); }
            set { SetValue(BP_BodyHtmlTextProperty, value); }
        }

        public bool BP_IsBodyHtmlMarginSmall
        {
            get { return (bool)GetValue(BP_IsBodyHtmlMarginSmallProperty); }
            set { SetValue(BP_IsBodyHtmlMarginSmallProperty, value); }
        }

        public string BP_TitleHtmlText
        {
            get { return (string)GetValue(BP_TitleHtmlTextProperty); }
            set { SetValue(BP_TitleHtmlTextProperty, value); }
        }

        public string BP_ActionLabel
        {
            get { return (string)GetValue(BP_ActionLabelProperty); }
            set { SetValue(BP_ActionLabelProperty, value); }
        }

        /// <summary>
        /// The declared type is Command, so a bound value must be a Command or a subclass; other
        /// ICommand implementations don't match this type.
        /// </summary>
        public Command BP_ActionCommand
        {
            get { return (Command)GetValue(BP_ActionCommandProperty); }
            set { SetValue(BP_ActionCommandProperty, value); }
        }

        public bool BP_ShowSecondaryActionButton
        {
            get { return (bool)GetValue(BP_ShowSecondaryActionButtonProperty); }
            set { SetValue(BP_ShowSecondaryActionButtonProperty, value); }
        }

        public string BP_SecondaryActionLabel
        {
            get { return (string)GetValue(BP_SecondaryActionLabelProperty); }
            set { SetValue(BP_SecondaryActionLabelProperty, value); }
        }

        public Command BP_SecondaryActionCommand
        {
            get { return (Command)GetValue(BP_SecondaryActionCommandProperty); }
            set { SetValue(BP_SecondaryActionCommandProperty, value); }
        }

        public Command BP_CancelCommand
        {
            get { return (Command)GetValue(BP_CancelCommandProperty); }
            set { SetValue(BP_CancelCommandProperty, value); }
        }

        public bool BP_ShowCancelXButton
        {
            get { return (bool)GetValue(BP_ShowCloseXButtonProperty); }
            set { SetValue(BP_ShowCloseXButtonProperty, value); }
        }

        public double BP_PopupWidthRequest
        {
            get { return (double)GetValue(BP_PopupWidthRequestProperty); }
            set { SetValue(BP_PopupWidthRequestProperty, value); }
        }

        public double BP_PopupHeightRequest
        {
            get { return (double)GetValue(BP_PopupHeightRequestProperty); }
            set { SetValue(BP_PopupHeightRequestProperty, value); }
        }

        public bool BP_IsDestructiveAction
        {
            get { return (bool)GetValue(BP_IsDestructiveActionProperty); }
            set { SetValue(BP_IsDestructiveActionProperty, value); }
        }

        #endregion

        public CustomPopupView()
        {
            // Example: a main page 375.6 wide and 812.4 high gives a width of 375 - 32 = 343 and a
            // height of 812. This requires Application.Current.MainPage to be set; in
            // Xamarin.Forms a page that has not been laid out yet reports Width and Height as -1,
            // which gives -33 and -1.
            BP_PopupWidthRequest = System.Math.Floor(Application.Current.MainPage.Width) - 32;
            BP_PopupHeightRequest = System.Math.Floor(Application.Current.MainPage.Height);

            // Sizing runs first so that the XAML already sees the computed width and height when
            // it loads.
            InitializeComponent();

            // These entries are copied into this control's own resource dictionary so they can be
            // looked up through it. Both keys must exist in the application resources, because the
            // ResourceDictionary indexer throws KeyNotFoundException for a missing key.
            this.Resources["SubtleColor"] = Application.Current.Resources["SubtleColor"];
            this.Resources["TextEditColor"] = Application.Current.Resources["TextEditColor"];
        }

        private void CustomPopupView_OnOpened(object sender, EventArgs e)
        {
            // This is a plain assignment rather than a counter, so the flag holds whichever of the
            // two handlers ran last.
            GlobalSettings.IsPopUpDisplayed = true;
        }

        private void CustomPopupView_OnClosed(object sender, EventArgs e)
        {
            // If several popups overlap, this sets the shared flag to false even while another
            // popup is still shown.
            GlobalSettings.IsPopUpDisplayed = false;
        }
    }
}
