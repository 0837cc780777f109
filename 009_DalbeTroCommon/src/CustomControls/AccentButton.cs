using DalbeTro.Common.CustomControls.Buttons;
using Xamarin.Forms;

namespace DalbeTro.Common.CustomControls
{
    /// <summary>
    /// Secondary button that, while AccentColorEnabled is true, is filled and outlined in
    /// AccentColor instead of the theme colours. Turning it off restores the secondary look.
    /// </summary>
    public class AccentButton : ButtonSecondary
    {
        public static readonly BindableProperty AccentColorProperty =
            BindableProperty.Create(nameof(AccentColor), typeof(Color), typeof(AccentButton), Color.Default,
                propertyChanged: OnAccentChanged);

        public Color AccentColor
        {
            get => (Color) GetValue(AccentColorProperty);
            set => SetValue(AccentColorProperty, value);
        }

        public static readonly BindableProperty AccentColorEnabledProperty =
            BindableProperty.Create(nameof(AccentColorEnabled), typeof(bool), typeof(AccentButton), false,
                propertyChanged: OnAccentChanged);

        public bool AccentColorEnabled
        {
            get => (bool) GetValue(AccentColorEnabledProperty);
            set => SetValue(AccentColorEnabledProperty, value);
        }

        private static void OnAccentChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            (bindable as AccentButton)?.RefreshAppearance();
        }

        protected override void RefreshAppearance()
        {
            // Runs from the base constructor too, before this type's defaults matter; a default
            // AccentColor leaves the theme colours in place.
            if (!AccentColorEnabled || AccentColor.IsDefault)
            {
                base.RefreshAppearance();
                return;
            }

            BackgroundColor = AccentColor;
            BorderColor = AccentColor;
            this.SetDynamicResource(TextColorProperty, "ColorTextOnPrimary");
            HasShadow = false;
        }
    }
}
