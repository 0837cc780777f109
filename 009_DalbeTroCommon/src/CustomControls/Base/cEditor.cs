/*
 * Editor with every keyboard flag set. Once its text passes 120 characters or splits into more
 * than four non-empty lines, it sets HeightRequest to -1 to drop any fixed height, and it
 * re-measures after every text change. HideUnderline is stored as a bindable flag with no logic
 * here.
 */
using Xamarin.Forms;

namespace DalbeTro.Common.CustomControls.Base
{
    public class cEditor : Editor
    {
        public cEditor()
        {
            Keyboard = Keyboard.Create(KeyboardFlags.All);
            TextChanged += (s, args) => {
                if (Text != null)
                {
                    // Lines are split only on Environment.NewLine, so text using a different
                    // line-break sequence counts as one line.
                    if (Text.Length > 120 || Text.Split(new[] {System.Environment.NewLine}, System.StringSplitOptions.RemoveEmptyEntries).Length > 4)
                    {
                        HeightRequest = -1;
                    }
                }
                InvalidateMeasure();
            };
        }

        public static readonly BindableProperty HideUnderlineProperty =
            BindableProperty.Create(propertyName: nameof(HideUnderline), returnType: typeof(bool),
                declaringType: typeof(cEditor), defaultValue: false);

        public bool HideUnderline
        {
            get => (bool) GetValue(HideUnderlineProperty);
            set => SetValue(HideUnderlineProperty, value);
        }
    }
}
