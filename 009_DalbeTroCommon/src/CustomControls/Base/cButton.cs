using System.Linq;
using FenraVel.Common.Helpers;
using FenraVel.Common.Services;
using DalbeTro.Common.CustomControls.Buttons;
using DalbeTro.Common.Effects;
using Xamarin.Forms;

namespace DalbeTro.Common.CustomControls.Base
{
    public class cButton : Button
    {
        #region Properties

        public static readonly BindableProperty DoNotScaleProperty =
            BindableProperty.Create(nameof(DoNotScaleFont), typeof(bool), typeof(cButton), false,
                BindingMode.TwoWay);


        public bool DoNotScaleFont
        {
            get => (bool) GetValue(DoNotScaleProperty);
            set => SetValue(DoNotScaleProperty, value);
        }

        // Shadow Property
        public static readonly BindableProperty HasShadowProperty =
            BindableProperty.Create(nameof(HasShadow), typeof(bool), typeof(cButton), false,
                propertyChanged: onHasShadowChanged, defaultBindingMode: BindingMode.TwoWay);

        public bool HasShadow
        {
            get => (bool) GetValue(HasShadowProperty);
            set => SetValue(HasShadowProperty, value);
        }

        private static void
            onHasShadowChanged(BindableObject bindable, object oldvalue,
                object newvalue) //Method invoked when HasShadow property changed
        {
            if (oldvalue == newvalue)
            {
                return;
            }

            var shadowButton = bindable as
                cButton; //Some times your bindable object may be null(happens when you create two or more instance of a same class) so you have to verify first whether bindable object is null or not, like this
            if (shadowButton == null)
            {
                return;
            }

            //Call shadow color refresh method for setting shadow color
            shadowButton.RefreshShadow();
        }

        // Shadow Color Property
        public static readonly BindableProperty ShadowColorProperty =
            BindableProperty.Create(nameof(ShadowColor), typeof(Color), typeof(cButton), Color.Default,
                propertyChanged: OnShadowColorChanged, defaultBindingMode: BindingMode.TwoWay);

        public Color ShadowColor
        {
            get => (Color) GetValue(ShadowColorProperty);
            set => SetValue(ShadowColorProperty, value);
        }

        private static void
            OnShadowColorChanged(BindableObject bindable, object oldvalue,
                object newvalue) //Method invoked when ShadowColor property changed
        {
            if (oldvalue == newvalue)
            {
                return;
            }

            var shadowButton = bindable as
                cButton; //Some times your bindable object may be null(happens when you create two or more instance of a same class) so you have to verify first whether bindable object is null or not, like this
            if (shadowButton == null)
            {
                return;
            }

            //Call shadow color refresh method for setting shadow color
            shadowButton.RefreshShadow();
        }

        #endregion

        public cButton()
        {
            CornerRadius = Constants.CornerRadius;
            FontSize = Constants.FontSize.Large;
            // Bound as a dynamic resource, so the font follows later changes to
            // FontFamilyLabelBold.
            SetDynamicResource(FontFamilyProperty, "FontFamilyLabelBold");
            FontAttributes = FontAttributes.Bold;
            TextTransform = TextTransform.Uppercase;
            CharacterSpacing = 1.0;
        }

        #region Shadow Functions

        private void RefreshShadow()
        {
            // The shadow exists only while HasShadow is true and ShadowColor is set. Otherwise any
            // ShadowEffect is removed.
            if (!HasShadow || ShadowColor == Color.Default) //If shadow is set to false or shadow color is not set
            {
                Effects.Remove(e => e is ShadowEffect); //Remove shadows effects
                return;
            }

            Color shadowColor = ShadowColor;

            // A transparent colour falls back to BorderColor, then BackgroundColor, then the
            // ColorPrimaryShadow resource when that resource holds a Color.
            if (shadowColor == Color.Default || shadowColor == Color.Transparent)
            {
                shadowColor = BorderColor;
            }

            if (shadowColor == Color.Default || shadowColor == Color.Transparent)
            {
                shadowColor = BackgroundColor;
            }

            if (shadowColor == Color.Default || shadowColor == Color.Transparent)
            {
                var resource = Application.Current.Resources["ColorPrimaryShadow"];
                if (resource is Color)
                {
                    var themedShadow = (Color) resource;
                    shadowColor = themedShadow;
                }
            }

            //One moreCheck: Although mostly NOT possible, but if on any case shadow color is still default
            if (shadowColor != Color.Default)
            {
                // CornerRadius is read at refresh time, and only HasShadow and ShadowColor changes
                // trigger a refresh.
                ShadowEffect.SetRadius(this, CornerRadius);
                ShadowEffect.SetSpread(this, -2);
                ShadowEffect.SetColor(this, shadowColor);
                ShadowEffect.SetOffsetY(this, 2);

                // ButtonPrimary gets a heavier shadow (offset -2, blur 8, elevation Level2) than
                // other buttons (offset -1, blur 4).
                if (this is ButtonPrimary)
                {
                    ShadowEffect.SetOffsetX(this, -2);
                    ShadowEffect.SetElevation(this, ShadowElevation.Level2);
                    ShadowEffect.SetBlur(this, 8);
                }
                else
                {
                    ShadowEffect.SetOffsetX(this, -1);
                    ShadowEffect.SetBlur(this, 4);
                }

                //and assign effect to this shadow element
                System.Console.WriteLine("Button Text 1: " + Text);

                // The attached values above update the existing effect, so a single ShadowEffect
                // is added and later refreshes never stack it.
                if (!Effects.OfType<ShadowEffect>().Any())
                {
                    Effects.Add(new ShadowEffect());
                }
            }
        }

        #endregion


        protected override void OnPropertyChanged(string propertyName = null)
        {
            try
            {
                // An ObjectDisposedException from the base handler is logged and swallowed, so the
                // platform-specific handling below still runs.
                base.OnPropertyChanged(propertyName);
            }
            catch (System.ObjectDisposedException e)
            {
                GlobalServices.Analytics.TrackError(e, nameof(cButton) + "." + nameof(OnPropertyChanged),
                    propertyName, true);
            }

            //We need to remeasure at certain steps..
            if (Device.RuntimePlatform == Device.Android)
            {
                //Force Android to re-measure label growth..
                if (propertyName == nameof(Width) && HeightRequest == -1)
                {
                    // Measures at the real width and at 50 units wider. If the text wraps taller
                    // at the real width (say 60 against 40), HeightRequest is pinned to 60 so the
                    // text is not clipped. This runs only while HeightRequest is unset (-1), so an
                    // explicit height is never overridden and a pinned height is not re-measured.
                    var largerMeasure = Measure(Width + 50, double.PositiveInfinity,
                        MeasureFlags.None).Request;
                    var smallerMeasure = Measure(Width, double.PositiveInfinity,
                        MeasureFlags.None).Request;
                    if (smallerMeasure.Height > largerMeasure.Height)
                    {
                        HeightRequest = smallerMeasure.Height;
                    }
                }
            }
            else
            {
                if (Device.RuntimePlatform == Device.iOS && (propertyName == nameof(IsPressed)))
                {
                    // Captured now, because the queued work may run after IsPressed has changed
                    // again.
                    var isPressed = IsPressed;
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        // Waits in 25 ms steps for a running scale animation. After the fifth wait
                        // (about 125 ms) this change is dropped so the two animations never
                        // overlap.
                        int checkCount = 0;
                        while (_isAnimating)
                        {
                            await System.Threading.Tasks.Task.Delay(25);
                            checkCount++;
                            if (checkCount > 4)
                            {
                                return;
                            }
                        }

                        _isAnimating = true;
                        if (isPressed)
                        {
                            // Shrinks only from exactly full size, so repeated press events never
                            // push the scale below 0.95.
                            if (Scale == 1.0000)
                            {
                                await this.ScaleTo(0.95, 50, Easing.CubicOut);
                            }
                        }
                        else
                        {
                            // Restores only when scaled, which avoids a needless animation.
                            if (Scale != 1.0000)
                            {
                                await this.ScaleTo(1.0, 50, Easing.CubicIn);
                            }
                        }

                        _isAnimating = false;
                    });
                }
            }
        }

        /// <summary>
        /// Set only inside main-thread callbacks, this keeps press and release scale animations
        /// from overlapping.
        /// </summary>
        private bool _isAnimating;
    }
}
