/*
 * Image that acts as a button once Command is set. Each Command change swaps in a fresh tap
 * recognizer. A tap shrinks the image to 95% over 50 ms, starts scaling it back, and then executes
 * the current Command with CommandParameter.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using FenraVel.Common.Services;
using Xamarin.Forms;

namespace DalbeTro.Common.CustomControls.Base
{
    public class cImage : Image
    {
        private TapGestureRecognizer _tapGestureRecognizer;

        public static readonly BindableProperty CommandProperty =
            BindableProperty.Create(propertyName: nameof(Command),
                returnType: typeof(ICommand),
                declaringType: typeof(cImage),
                defaultValue: null,
                defaultBindingMode: BindingMode.OneWay,
                propertyChanged: cImage.CommandPropertyChanged);

        private static void CommandPropertyChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            if (oldvalue == newvalue)
                return;

            cImage image = bindable as cImage;
            if (image == null)
                return;
            
            // The old recognizer is removed before the null check, so clearing Command also
            // removes the tap handling.
            if (image._tapGestureRecognizer != null)
                image.GestureRecognizers?.Remove(image._tapGestureRecognizer);

            if (newvalue == null)
                return;

            image._tapGestureRecognizer = new TapGestureRecognizer
            {
                Command = new Command(async () =>
                {
                    // The scale back to full size runs only when the shrink ran to completion. Any
                    // exception from it is reported to analytics instead of escaping the
                    // continuation.
                    await image.ScaleTo(0.95, 50, Easing.CubicOut).ContinueWith(task =>
                    {
                        if (task.IsCanceled || task.IsFaulted || task.Status != TaskStatus.RanToCompletion)
                            return;

                        try
                        {
                            image.ScaleTo(1, 50, Easing.CubicIn);
                        }
                        catch (Exception e)
                        {
                            GlobalServices.Analytics.TrackError(e, "cImage.Command", "TapGestureRecognizer");
                        }
                    });
                    // Reads Command at tap time rather than capturing newvalue, so it runs after
                    // the shrink has finished.
                    image.Command.Execute(image.CommandParameter);
                })
            };
            
            image.GestureRecognizers?.Add(image._tapGestureRecognizer);
        }

        public ICommand Command
        {
            get => (ICommand) GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        public static readonly BindableProperty CommandParameterProperty =
            BindableProperty.Create(propertyName: nameof(CommandParameter),
                returnType: typeof(object),
                declaringType: typeof(cImage),
                defaultValue: null,
                defaultBindingMode: BindingMode.OneWay);

        public object CommandParameter
        {
            get => GetValue(CommandParameterProperty);
            set => SetValue(CommandParameterProperty, value);
        }
    }
}
