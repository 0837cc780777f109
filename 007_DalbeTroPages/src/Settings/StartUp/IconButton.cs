/*
 * Builds a tappable button from a frame that holds a horizontal row of an image and a label. Its
 * public properties pass straight through to the frame, image or label, so each setter writes to
 * the inner control and nothing is stored twice. The tap recognizer is on the frame, so a tap
 * anywhere on the frame's area runs the command.
 */
using System.Windows.Input;
using DalbeTro.Common.CustomControls.Base;
using Xamarin.Forms;

namespace DalbeTro.Pages.Settings.StartUp
{
    /// <summary>
    /// A sign-in button: the provider's icon beside its text on a rounded, bordered background.
    /// A tap runs Command.
    /// </summary>
    public class IconButton : ContentView
    {
        private readonly Frame _frame = new Frame { HasShadow = false, Padding = new Thickness(8, 0) };
        private readonly Image _icon = new Image { Aspect = Aspect.AspectFit, VerticalOptions = LayoutOptions.Center };
        private readonly cLabel _text = new cLabel { VerticalOptions = LayoutOptions.Center, HorizontalOptions = LayoutOptions.CenterAndExpand };
        private readonly TapGestureRecognizer _tap = new TapGestureRecognizer();

        public IconButton()
        {
            // The icon comes first in the row, so it sits left of the text, and the text expands
            // to centre itself in the space that is left.
            _frame.Content = new StackLayout { Orientation = StackOrientation.Horizontal, Children = { _icon, _text } };
            _frame.GestureRecognizers.Add(_tap);
            Content = _frame;
        }

        public string Text { get => _text.Text; set => _text.Text = value; }
        public ImageSource IconSource { get => _icon.Source; set => _icon.Source = value; }
        public ICommand Command { get => _tap.Command; set => _tap.Command = value; }
        /// <summary>
        /// One value becomes an equal margin on all four sides, for example 4 gives Thickness(4, 4,
        /// 4, 4); the getter reads back only the left side.
        /// </summary>
        public double IconMargin { get => _icon.Margin.Left; set => _icon.Margin = new Thickness(value); }
        public double IconHeightRequest { get => _icon.HeightRequest; set => _icon.HeightRequest = value; }
        public Color BorderColor { get => _frame.BorderColor; set => _frame.BorderColor = value; }
        public Color ButtonBackgroundColor { get => _frame.BackgroundColor; set => _frame.BackgroundColor = value; }
        public Color TextColor { get => _text.TextColor; set => _text.TextColor = value; }
        public double TextFontSize { get => _text.FontSize; set => _text.FontSize = value; }
        public float BackgroundCornerRadius { get => _frame.CornerRadius; set => _frame.CornerRadius = value; }
    }
}
