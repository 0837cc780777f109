using Xamarin.Forms;

namespace DalbeTro.Common.CustomControls
{
    /// <summary>
    /// A field header above its content. The header is always the first child; Content (the XAML
    /// content) follows it, and code may add further children after it.
    /// </summary>
    [ContentProperty(nameof(Content))]
    public class LabeledContent : StackLayout
    {
        private readonly FieldHeaderLabel _header;

        public static readonly BindableProperty HeaderLabelProperty =
            BindableProperty.Create(nameof(HeaderLabel), typeof(string), typeof(LabeledContent), default(string),
                propertyChanged: (b, o, n) => ((LabeledContent) b)._header.Text = (string) n);

        public string HeaderLabel
        {
            get => (string) GetValue(HeaderLabelProperty);
            set => SetValue(HeaderLabelProperty, value);
        }

        public static readonly BindableProperty ContentProperty =
            BindableProperty.Create(nameof(Content), typeof(View), typeof(LabeledContent), default(View),
                propertyChanged: OnContentChanged);

        public View Content
        {
            get => (View) GetValue(ContentProperty);
            set => SetValue(ContentProperty, value);
        }

        private static void OnContentChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            var labeledContent = (LabeledContent) bindable;
            if (oldvalue is View oldView)
                labeledContent.Children.Remove(oldView);
            // The content sits straight under the header, ahead of any children added in code.
            if (newvalue is View newView)
                labeledContent.Children.Insert(1, newView);
        }

        public LabeledContent()
        {
            _header = new FieldHeaderLabel();
            Children.Add(_header);
        }
    }
}
