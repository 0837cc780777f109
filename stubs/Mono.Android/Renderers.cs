// Stand-in for the renderer base classes of Xamarin.Forms.Platform.Android (with .AppCompat and
// .FastRenderers) and for LabelHtml.Forms.Plugin.Droid.HtmlLabelRenderer. A renderer given an element
// (SetElement) builds its native control, tells OnElementChanged, and passes on the element's property
// changes; the controls keep what is set on them and draw nothing.
using System;
using System.ComponentModel;
using System.Text.RegularExpressions;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Text;
using Android.Text.Method;
using Android.Widget;
using AView = Android.Views.View;
using AViewGroup = Android.Views.ViewGroup;

namespace Xamarin.Forms.Platform.Android
{
    public class VisualElementRenderer<TElement> : AViewGroup where TElement : VisualElement
    {
        protected VisualElementRenderer(Context context) : base(context) { }

        public TElement Element { get; private set; }
        protected bool AutoPackage { get; set; } = true;

        public void SetElement(TElement element)
        {
            var old = Element;
            if (old != null) old.PropertyChanged -= OnElementPropertyChanged;
            Element = element;
            if (element != null) element.PropertyChanged += OnElementPropertyChanged;
            OnElementChanged(new ElementChangedEventArgs<TElement>(old, element));
        }

        protected virtual void OnElementChanged(ElementChangedEventArgs<TElement> e) { }
        protected virtual void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e) { }

        protected override void Dispose(bool disposing)
        {
            if (disposing && Element != null)
            {
                Element.PropertyChanged -= OnElementPropertyChanged;
                Element = null;
            }
            base.Dispose(disposing);
        }
    }

    public abstract class ViewRenderer<TView, TNativeView> : VisualElementRenderer<TView> where TView : View where TNativeView : AView
    {
        protected ViewRenderer(Context context) : base(context) { }

        public TNativeView Control { get; private set; }

        protected virtual TNativeView CreateNativeControl() => null;

        protected void SetNativeControl(TNativeView control)
        {
            RemoveAllViews();
            Control = control;
            if (control != null) AddView(control);
        }

        /// <summary>
        /// This stub builds the control in the base before subclasses run, while Xamarin.Forms
        /// leaves Control null here and each renderer creates and sets its own control in its
        /// OnElementChanged.
        /// </summary>
        protected override void OnElementChanged(ElementChangedEventArgs<TView> e)
        {
            if (e.NewElement != null && Control == null)
            {
                var control = CreateNativeControl();
                if (control != null) SetNativeControl(control);
            }
            base.OnElementChanged(e);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && Control != null)
            {
                Control.Dispose();
                SetNativeControl(null);
            }
            base.Dispose(disposing);
        }
    }

    public class ViewRenderer : ViewRenderer<View, AView>
    {
        public ViewRenderer(Context context) : base(context) { }
    }

    public class FormsEditText : EditText
    {
        public FormsEditText(Context context) : base(context) { }
    }

    public class EntryRenderer : ViewRenderer<Entry, FormsEditText>
    {
        public EntryRenderer(Context context) : base(context) { }

        protected override FormsEditText CreateNativeControl() => new FormsEditText(Context);

        /// <summary>
        /// Text and Placeholder are copied only when an element is set, and later changes to the
        /// Entry never reach the control here; Xamarin.Forms follows those changes and also applies
        /// colours, fonts and keyboard.
        /// </summary>
        protected override void OnElementChanged(ElementChangedEventArgs<Entry> e)
        {
            base.OnElementChanged(e);
            if (e.NewElement == null || Control == null) return;
            Control.Text = e.NewElement.Text ?? string.Empty;
            Control.Hint = e.NewElement.Placeholder;
        }

        /// <summary>The digits (and, for decimal input, the culture's separator) a numeric keyboard lets through.</summary>
        protected virtual NumberKeyListener GetDigitsKeyListener(InputTypes inputTypes)
        {
            var accepted = "0123456789";
            if (inputTypes.HasFlag(InputTypes.NumberFlagSigned)) accepted += "-";
            if (inputTypes.HasFlag(InputTypes.NumberFlagDecimal)) accepted += Java.Text.DecimalFormatSymbols.Instance.DecimalSeparator;
            return DigitsKeyListener.GetInstance(accepted);
        }
    }

    public class EditorAppCompatRenderer : ViewRenderer<Editor, FormsEditText>
    {
        public EditorAppCompatRenderer(Context context) : base(context) { }

        protected override FormsEditText CreateNativeControl() => new FormsEditText(Context);

        protected override void OnElementChanged(ElementChangedEventArgs<Editor> e)
        {
            base.OnElementChanged(e);
            if (e.NewElement != null && Control != null) Control.Text = e.NewElement.Text ?? string.Empty;
        }
    }

    public class DatePickerRenderer : ViewRenderer<DatePicker, EditText>
    {
        DatePickerDialog _dialog;

        public DatePickerRenderer(Context context) : base(context) { }

        protected override EditText CreateNativeControl() => new EditText(Context);

        protected override void OnElementChanged(ElementChangedEventArgs<DatePicker> e)
        {
            base.OnElementChanged(e);
            if (e.NewElement != null && Control != null) Control.Text = e.NewElement.Date.ToString(e.NewElement.Format);
        }

        /// <summary>Opens the date dialog for the element's date (the month counts from 0, as in Java).</summary>
        public void OnClick()
        {
            if (Element == null) return;
            _dialog = CreateDatePickerDialog(Element.Date.Year, Element.Date.Month - 1, Element.Date.Day);
            _dialog?.Show();
        }

        protected virtual DatePickerDialog CreateDatePickerDialog(int year, int month, int day)
            => new DatePickerDialog(Context, (o, e) => Element.Date = e.Date, year, month, day);
    }

    public class TimePickerRenderer : ViewRenderer<TimePicker, EditText>
    {
        TimePickerDialog _dialog;

        public TimePickerRenderer(Context context) : base(context) { }

        protected override EditText CreateNativeControl() => new EditText(Context);

        protected override void OnElementChanged(ElementChangedEventArgs<TimePicker> e)
        {
            base.OnElementChanged(e);
            if (e.NewElement != null && Control != null) Control.Text = DateTime.Today.Add(e.NewElement.Time).ToString(e.NewElement.Format);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && _dialog != null)
            {
                _dialog.Hide();
                _dialog.Dispose();
                _dialog = null;
            }
            base.Dispose(disposing);
        }
    }

    public class LabelRenderer : ViewRenderer<Label, TextView>
    {
        public LabelRenderer(Context context) : base(context) { }

        protected override TextView CreateNativeControl() => new TextView(Context);

        /// <summary>
        /// Only Text reaches the TextView here; the Xamarin.Forms LabelRenderer also applies
        /// colour, font, alignment and formatted text.
        /// </summary>
        protected override void OnElementChanged(ElementChangedEventArgs<Label> e)
        {
            base.OnElementChanged(e);
            if (e.NewElement != null && Control != null) Control.Text = e.NewElement.Text ?? string.Empty;
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            if (e.PropertyName == Label.TextProperty.PropertyName && Control != null) Control.Text = Element.Text ?? string.Empty;
        }
    }

    public class ImageRenderer : ViewRenderer<Image, ImageView>
    {
        public ImageRenderer(Context context) : base(context) { }
        protected override ImageView CreateNativeControl() => new ImageView(Context);
    }

    public class WebViewRenderer : ViewRenderer<WebView, global::Android.Webkit.WebView>
    {
        public WebViewRenderer(Context context) : base(context) { }
        protected override global::Android.Webkit.WebView CreateNativeControl() => new global::Android.Webkit.WebView(Context);
    }

    public class BoxRenderer : VisualElementRenderer<BoxView>
    {
        public BoxRenderer(Context context) : base(context) { }

        /// <summary>Fills the box with its colour; on the stand-in host the canvas keeps nothing.</summary>
        public override void Draw(Canvas canvas)
        {
            if (Element == null) return;
            using (var paint = new Paint { Color = Element.Color.ToAndroid() })
                canvas.DrawRect(0, 0, Width, Height, paint);
        }
    }

    public class ScrollViewRenderer : VisualElementRenderer<ScrollView>
    {
        public ScrollViewRenderer(Context context) : base(context) { }
    }
}

namespace Xamarin.Forms.Platform.Android.AppCompat
{
    public abstract class ViewRenderer<TView, TControl> : Xamarin.Forms.Platform.Android.ViewRenderer<TView, TControl> where TView : View where TControl : AView
    {
        protected ViewRenderer(Context context) : base(context) { }
    }

    public class PickerRenderer : ViewRenderer<Picker, EditText>, IPickerRenderer
    {
        public PickerRenderer(Context context) : base(context) { }

        protected override EditText CreateNativeControl() => new EditText(Context);

        protected override void OnElementChanged(ElementChangedEventArgs<Picker> e)
        {
            base.OnElementChanged(e);
            if (e.NewElement != null && Control != null) Control.Text = e.NewElement.SelectedItem?.ToString() ?? string.Empty;
        }

        /// <summary>The item list would open here; the stand-in host shows no list.</summary>
        void IPickerRenderer.OnClick() { }
    }

    public class SwitchRenderer : ViewRenderer<Switch, AndroidX.AppCompat.Widget.SwitchCompat>
    {
        public SwitchRenderer(Context context) : base(context) { }

        protected override AndroidX.AppCompat.Widget.SwitchCompat CreateNativeControl() => new AndroidX.AppCompat.Widget.SwitchCompat(Context);

        /// <summary>
        /// Values flow only from element to control: checking the SwitchCompat does not set
        /// IsToggled here, whereas Xamarin.Forms listens for the control's checked change and
        /// updates the element.
        /// </summary>
        protected override void OnElementChanged(ElementChangedEventArgs<Switch> e)
        {
            base.OnElementChanged(e);
            if (e.NewElement != null && Control != null) Control.Checked = e.NewElement.IsToggled;
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            if (e.PropertyName == Switch.IsToggledProperty.PropertyName && Control != null) Control.Checked = Element.IsToggled;
        }
    }

    public class NavigationPageRenderer : VisualElementRenderer<NavigationPage>
    {
        public NavigationPageRenderer(Context context) : base(context) { }
    }

    public class TabbedPageRenderer : VisualElementRenderer<TabbedPage>
    {
        public TabbedPageRenderer(Context context) : base(context) { }
    }
}

namespace Xamarin.Forms.Platform.Android.FastRenderers
{
    public class ButtonRenderer : global::Android.Widget.Button
    {
        public ButtonRenderer(Context context) : base(context) { }

        public Xamarin.Forms.Button Element { get; private set; }
        protected global::Android.Widget.Button Control => this;

        public void SetElement(Xamarin.Forms.Button element)
        {
            var old = Element;
            if (old != null) old.PropertyChanged -= OnElementPropertyChanged;
            Element = element;
            if (element != null)
            {
                element.PropertyChanged += OnElementPropertyChanged;
                Text = element.Text ?? string.Empty;
            }
            OnElementChanged(new ElementChangedEventArgs<Xamarin.Forms.Button>(old, element));
        }

        protected virtual void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.Button> e) { }

        protected virtual void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == Xamarin.Forms.Button.TextProperty.PropertyName) Text = Element.Text ?? string.Empty;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && Element != null) Element.PropertyChanged -= OnElementPropertyChanged;
            base.Dispose(disposing);
        }
    }

    public class LabelAppCompatRenderer : TextView
    {
        public LabelAppCompatRenderer(Context context) : base(context) { }

        public Label Element { get; private set; }
        protected TextView Control => this;

        public void SetElement(Label element)
        {
            var old = Element;
            if (old != null) old.PropertyChanged -= OnElementPropertyChanged;
            Element = element;
            if (element != null)
            {
                element.PropertyChanged += OnElementPropertyChanged;
                Text = element.Text ?? string.Empty;
            }
            OnElementChanged(new ElementChangedEventArgs<Label>(old, element));
        }

        protected virtual void OnElementChanged(ElementChangedEventArgs<Label> e) { }

        protected virtual void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == Label.TextProperty.PropertyName) Text = Element.Text ?? string.Empty;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && Element != null) Element.PropertyChanged -= OnElementPropertyChanged;
            base.Dispose(disposing);
        }
    }
}

namespace LabelHtml.Forms.Plugin.Droid
{
    using Xamarin.Forms;
    using Xamarin.Forms.Platform.Android;

    /// <summary>Shows an HTML label's text as plain text: tags dropped, breaks and paragraphs as new lines, entities decoded.</summary>
    public class HtmlLabelRenderer : LabelRenderer
    {
        public HtmlLabelRenderer(Context context) : base(context) { }

        protected override void OnElementChanged(ElementChangedEventArgs<Label> e)
        {
            base.OnElementChanged(e);
            if (e.NewElement != null && Control != null) Control.Text = FromHtml(e.NewElement.Text);
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            if (e.PropertyName == Label.TextProperty.PropertyName && Control != null) Control.Text = FromHtml(Element.Text);
        }

        static string FromHtml(string html)
        {
            if (string.IsNullOrEmpty(html)) return string.Empty;
            var text = Regex.Replace(html, @"<\s*br\s*/?\s*>|<\s*/\s*p\s*>", "\n", RegexOptions.IgnoreCase);
            // Source whitespace, line breaks included, stays as written, and links and styles are
            // lost; Android's Html.FromHtml collapses whitespace runs to one space and keeps
            // styling as spans.
            text = Regex.Replace(text, "<[^>]+>", string.Empty);
            return System.Net.WebUtility.HtmlDecode(text);
        }
    }
}
