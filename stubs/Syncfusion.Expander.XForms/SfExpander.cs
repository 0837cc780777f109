// Stand-in for Syncfusion's SfExpander (Syncfusion.Expander.XForms, not served here): a stack of
// header and content; tapping the header toggles IsExpanded and the content shows only while expanded.
using System;
using Xamarin.Forms;

namespace Syncfusion.XForms.Expander
{
    public enum AnimationEasing { Linear, SinOut, SinIn, SinInOut, CubicIn, CubicOut, CubicInOut }
    public enum DynamicSizeMode { None, Content, Header, Both, HeightAndWidth }
    public enum IconPosition { Start, End }

    public class ExpandedAndCollapsedEventArgs : EventArgs
    {
    }

    public class SfExpander : StackLayout
    {
        public static readonly BindableProperty HeaderProperty =
            BindableProperty.Create(nameof(Header), typeof(View), typeof(SfExpander), null,
                propertyChanged: (b, o, n) => ((SfExpander)b).Place((View)o, (View)n, 0));
        public static readonly BindableProperty ContentProperty =
            BindableProperty.Create(nameof(Content), typeof(View), typeof(SfExpander), null,
                propertyChanged: (b, o, n) => ((SfExpander)b).Place((View)o, (View)n, 1));
        public static readonly BindableProperty IsExpandedProperty =
            BindableProperty.Create(nameof(IsExpanded), typeof(bool), typeof(SfExpander), false, BindingMode.TwoWay,
                propertyChanged: (b, o, n) => ((SfExpander)b).OnIsExpandedChanged());
        /// <summary>
        /// AnimationEasing, DynamicSizeMode, HeaderBackgroundColor, HeaderIconPosition and
        /// IconColor are only stored in this stub. The content shows or hides at once, and no
        /// header icon or header background is drawn. Syncfusion's expander, by contrast, animates
        /// with the easing and draws an expand icon in the header.
        /// </summary>
        public static readonly BindableProperty AnimationEasingProperty =
            BindableProperty.Create(nameof(AnimationEasing), typeof(AnimationEasing), typeof(SfExpander), AnimationEasing.Linear);
        public static readonly BindableProperty DynamicSizeModeProperty =
            BindableProperty.Create(nameof(DynamicSizeMode), typeof(DynamicSizeMode), typeof(SfExpander), DynamicSizeMode.Content);
        public static readonly BindableProperty HeaderBackgroundColorProperty =
            BindableProperty.Create(nameof(HeaderBackgroundColor), typeof(Color), typeof(SfExpander), Color.Default);
        public static readonly BindableProperty HeaderIconPositionProperty =
            BindableProperty.Create(nameof(HeaderIconPosition), typeof(IconPosition), typeof(SfExpander), IconPosition.End);
        public static readonly BindableProperty IconColorProperty =
            BindableProperty.Create(nameof(IconColor), typeof(Color), typeof(SfExpander), Color.Default);

        public event EventHandler<ExpandedAndCollapsedEventArgs> Expanded;
        public event EventHandler<ExpandedAndCollapsedEventArgs> Collapsed;

        private readonly TapGestureRecognizer _headerTap;

        public SfExpander()
        {
            Spacing = 0;
            _headerTap = new TapGestureRecognizer { Command = new Command(() => IsExpanded = !IsExpanded) };
        }

        public View Header { get => (View)GetValue(HeaderProperty); set => SetValue(HeaderProperty, value); }
        public View Content { get => (View)GetValue(ContentProperty); set => SetValue(ContentProperty, value); }
        public bool IsExpanded { get => (bool)GetValue(IsExpandedProperty); set => SetValue(IsExpandedProperty, value); }
        public AnimationEasing AnimationEasing { get => (AnimationEasing)GetValue(AnimationEasingProperty); set => SetValue(AnimationEasingProperty, value); }
        public DynamicSizeMode DynamicSizeMode { get => (DynamicSizeMode)GetValue(DynamicSizeModeProperty); set => SetValue(DynamicSizeModeProperty, value); }
        public Color HeaderBackgroundColor { get => (Color)GetValue(HeaderBackgroundColorProperty); set => SetValue(HeaderBackgroundColorProperty, value); }
        public IconPosition HeaderIconPosition { get => (IconPosition)GetValue(HeaderIconPositionProperty); set => SetValue(HeaderIconPositionProperty, value); }
        public Color IconColor { get => (Color)GetValue(IconColorProperty); set => SetValue(IconColorProperty, value); }

        private void Place(View oldView, View newView, int slot)
        {
            if (oldView != null)
            {
                Children.Remove(oldView);
                if (slot == 0)
                    oldView.GestureRecognizers.Remove(_headerTap);
            }
            if (newView == null)
                return;
            if (slot == 0)
            {
                newView.GestureRecognizers.Add(_headerTap);
                Children.Insert(0, newView);
            }
            else
            {
                newView.IsVisible = IsExpanded;
                Children.Add(newView);
            }
        }

        private void OnIsExpandedChanged()
        {
            if (Content != null)
                Content.IsVisible = IsExpanded;
            if (IsExpanded)
                Expanded?.Invoke(this, new ExpandedAndCollapsedEventArgs());
            else
                Collapsed?.Invoke(this, new ExpandedAndCollapsedEventArgs());
        }
    }
}
