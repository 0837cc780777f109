// Stand-in for Syncfusion's SfEffectsView (Syncfusion.Core.XForms, not served here): a ContentView
// that runs TouchUpCommand with TouchUpCommandParameter when tapped; no ripple is drawn.
using System.Windows.Input;
using Xamarin.Forms;

namespace Syncfusion.XForms.EffectsView
{
    public enum AutoResetEffects
    {
        None,
        Highlight,
        Ripple,
        Scale
    }

    public class SfEffectsView : ContentView
    {
        public static readonly BindableProperty TouchUpCommandProperty =
            BindableProperty.Create(nameof(TouchUpCommand), typeof(ICommand), typeof(SfEffectsView), null);

        public static readonly BindableProperty TouchUpCommandParameterProperty =
            BindableProperty.Create(nameof(TouchUpCommandParameter), typeof(object), typeof(SfEffectsView), null);

        public static readonly BindableProperty RippleColorProperty =
            BindableProperty.Create(nameof(RippleColor), typeof(Color), typeof(SfEffectsView), Color.Default);

        public static readonly BindableProperty AutoResetEffectProperty =
            BindableProperty.Create(nameof(AutoResetEffect), typeof(AutoResetEffects), typeof(SfEffectsView), AutoResetEffects.None);

        public SfEffectsView()
        {
            GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(OnTouchUp) });
        }

        public ICommand TouchUpCommand
        {
            get => (ICommand)GetValue(TouchUpCommandProperty);
            set => SetValue(TouchUpCommandProperty, value);
        }

        public object TouchUpCommandParameter
        {
            get => GetValue(TouchUpCommandParameterProperty);
            set => SetValue(TouchUpCommandParameterProperty, value);
        }

        public Color RippleColor
        {
            get => (Color)GetValue(RippleColorProperty);
            set => SetValue(RippleColorProperty, value);
        }

        public AutoResetEffects AutoResetEffect
        {
            get => (AutoResetEffects)GetValue(AutoResetEffectProperty);
            set => SetValue(AutoResetEffectProperty, value);
        }

        private void OnTouchUp()
        {
            var command = TouchUpCommand;
            if (command != null && command.CanExecute(TouchUpCommandParameter))
                command.Execute(TouchUpCommandParameter);
        }
    }
}
