// Stand-in for Android.Views, Android.Widget, Android.Text (with .Format and .Method) and Android.Webkit of
// Mono.Android: views keep the state set on them (text, colours, padding, children) and lay out and draw
// nothing; toasts go to HostDevice.Toasts.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Util;

namespace Android.Views
{
    public interface IViewParent : Android.Runtime.IJavaObject
    {
    }

    public class View : Java.Lang.Object
    {
        public View(Context context) { Context = context; }

        public Context Context { get; }
        public Drawable Background { get; set; }
        public float Elevation { get; set; }
        /// <summary>
        /// Width and Height can be set here, and nothing lays the view out to change them; on
        /// Android they are read-only and come from layout. GetDrawingRect reports whatever was
        /// set.
        /// </summary>
        public int Width { get; set; }
        public int Height { get; set; }
        /// <summary>
        /// The id starts at 0 here, while an Android view with no id set has View.NO_ID (-1); so
        /// FindViewById(0) on this stub matches any view whose id was never set.
        /// </summary>
        public int Id { get; set; }
        public bool HorizontalScrollBarEnabled { get; set; } = true;
        public bool VerticalScrollBarEnabled { get; set; } = true;
        public ViewOutlineProvider OutlineProvider { get; set; }
        public int PaddingLeft { get; private set; }
        public int PaddingTop { get; private set; }
        public int PaddingRight { get; private set; }
        public int PaddingBottom { get; private set; }
        public IViewParent Parent { get; internal set; }
        public bool WillNotDraw { get; private set; }
        public int OutlineAmbientShadowColor { get; private set; }
        public int OutlineSpotShadowColor { get; private set; }

        public event EventHandler Click;

        public void SetBackgroundColor(Color color) => Background = new ColorDrawable(color);
        public void SetElevation(float elevation) => Elevation = elevation;
        public void SetOutlineAmbientShadowColor(int color) => OutlineAmbientShadowColor = color;
        public void SetOutlineSpotShadowColor(int color) => OutlineSpotShadowColor = color;
        public void SetWillNotDraw(bool willNotDraw) => WillNotDraw = willNotDraw;

        public void SetPadding(int left, int top, int right, int bottom)
        {
            PaddingLeft = left; PaddingTop = top; PaddingRight = right; PaddingBottom = bottom;
        }

        /// <summary>Nothing is drawn on the stand-in host; a view marks itself for drawing and that is all.</summary>
        public void Invalidate() { }

        public void GetDrawingRect(Rect outRect)
        {
            outRect.Left = 0; outRect.Top = 0; outRect.Right = Width; outRect.Bottom = Height;
        }

        /// <summary>
        /// Only OnDraw runs: unlike Android's View.draw, no background is drawn and a ViewGroup
        /// does not draw its children.
        /// </summary>
        public virtual void Draw(Canvas canvas) => OnDraw(canvas);
        protected virtual void OnDraw(Canvas canvas) { }
        protected virtual void OnMeasure(int widthMeasureSpec, int heightMeasureSpec) { }

        /// <summary>Clicks the view, as a tap does: raises Click.</summary>
        public bool PerformClick()
        {
            var click = Click;
            click?.Invoke(this, EventArgs.Empty);
            return click != null;
        }

        /// <summary>This view or the first descendant with the id, or null.</summary>
        public T FindViewById<T>(int id) where T : View => FindView(id) as T;

        internal virtual View FindView(int id) => Id == id ? this : null;
    }

    public class ViewGroup : View, IViewParent
    {
        readonly List<View> _children = new List<View>();

        public ViewGroup(Context context) : base(context) { }

        public int ChildCount => _children.Count;
        public bool ClipChildren { get; private set; } = true;
        public bool ClipToPadding { get; private set; } = true;

        public View GetChildAt(int index) => index >= 0 && index < _children.Count ? _children[index] : null;
        public void SetClipChildren(bool clipChildren) => ClipChildren = clipChildren;
        public void SetClipToPadding(bool clipToPadding) => ClipToPadding = clipToPadding;

        public void AddView(View child)
        {
            // Unlike Android, which throws when the child already has a parent, this stub adds it
            // anyway. The child then stays in its old parent's list while Parent points at the new
            // group.
            _children.Add(child);
            child.Parent = this;
        }

        public void RemoveAllViews()
        {
            foreach (var child in _children) child.Parent = null;
            _children.Clear();
        }

        internal override View FindView(int id) => base.FindView(id) ?? _children.Select(c => c.FindView(id)).FirstOrDefault(v => v != null);
    }

    public abstract class ViewOutlineProvider : Java.Lang.Object
    {
        protected ViewOutlineProvider() { }
        public abstract void GetOutline(View view, Outline outline);
    }

    [Flags]
    public enum WindowManagerFlags
    {
        KeepScreenOn = 0x80,
    }

    public class WindowManagerLayoutParams : Java.Lang.Object
    {
        public int WindowAnimations { get; set; }
        public WindowManagerFlags Flags { get; set; }
    }

    public class Window : Java.Lang.Object
    {
        public WindowManagerLayoutParams Attributes { get; } = new WindowManagerLayoutParams();
        public void AddFlags(WindowManagerFlags flags) => Attributes.Flags |= flags;
        public void ClearFlags(WindowManagerFlags flags) => Attributes.Flags &= ~flags;
    }

    public interface IWindowManager : Android.Runtime.IJavaObject
    {
        Display DefaultDisplay { get; }
    }

    internal class WindowManager : Java.Lang.Object, IWindowManager
    {
        public Display DefaultDisplay { get; } = new Display();
    }

    public class Display : Java.Lang.Object
    {
        /// <summary>
        /// Only Density, WidthPixels and HeightPixels are filled; Android also fills fields such as
        /// DensityDpi and ScaledDensity, which stay as they were here.
        /// </summary>
        public void GetMetrics(DisplayMetrics outMetrics)
        {
            var screen = DisplayMetrics.HostScreen();
            outMetrics.Density = screen.Density;
            outMetrics.WidthPixels = screen.WidthPixels;
            outMetrics.HeightPixels = screen.HeightPixels;
        }
    }

    /// <summary>A soft keyboard layout.</summary>
    public class Keyboard : Java.Lang.Object
    {
    }
}

namespace Android.Views.InputMethods
{
    public class InputMethodManager : Java.Lang.Object
    {
    }
}

namespace Android.Text
{
    [Flags]
    public enum InputTypes
    {
        Null = 0,
        ClassText = 1,
        ClassNumber = 2,
        NumberFlagSigned = 0x1000,
        NumberFlagDecimal = 0x2000,
        TextFlagCapWords = 0x2000,
    }

    public interface ISpanned : Java.Lang.ICharSequence
    {
    }

    public class SpannableStringBuilder : Java.Lang.Object, ISpanned
    {
        readonly System.Text.StringBuilder _text;
        /// <summary>
        /// Only the characters are copied; the spans of a spanned source are dropped, and this
        /// builder keeps no spans at all, unlike Android's.
        /// </summary>
        public SpannableStringBuilder(Java.Lang.ICharSequence text) { _text = new System.Text.StringBuilder(text?.ToString() ?? string.Empty); }
        public SpannableStringBuilder(string text) { _text = new System.Text.StringBuilder(text ?? string.Empty); }
        public char CharAt(int index) => _text[index];
        public int Length() => _text.Length;
        public SpannableStringBuilder Delete(int start, int end) { _text.Remove(start, end - start); return this; }
        public override string ToString() => _text.ToString();
    }
}

namespace Android.Text.Format
{
    [Flags]
    public enum FormatStyleFlags
    {
        ShowTime = 0x1,
        ShowWeekday = 0x2,
        ShowYear = 0x4,
        NoYear = 0x8,
        ShowDate = 0x10,
        AbbrevWeekday = 0x8000,
        AbbrevMonth = 0x10000,
    }

    /// <summary>The device's date and time formats: those of the host's current culture.</summary>
    public static class DateFormat
    {
        public static Java.Text.DateFormat GetDateFormat(Context context)
            => new Java.Text.SimpleDateFormat(Java.Text.DateFormat.FromDotNetPattern(CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern));

        public static Java.Text.DateFormat GetTimeFormat(Context context)
            => new Java.Text.SimpleDateFormat(Java.Text.DateFormat.FromDotNetPattern(CultureInfo.CurrentCulture.DateTimeFormat.ShortTimePattern));
    }

    public static class DateUtils
    {
        /// <summary>Formats an instant in local time by the flags, e.g. "Mon, Dec 14" (the year only when not this year).</summary>
        public static string FormatDateTime(Context context, long millis, FormatStyleFlags flags)
        {
            var culture = CultureInfo.CurrentCulture;
            var local = DateTimeOffset.FromUnixTimeMilliseconds(millis).ToLocalTime().DateTime;
            var parts = new List<string>();
            if (flags.HasFlag(FormatStyleFlags.ShowWeekday))
                parts.Add(local.ToString(flags.HasFlag(FormatStyleFlags.AbbrevWeekday) ? "ddd" : "dddd", culture));
            if (flags.HasFlag(FormatStyleFlags.ShowDate))
            {
                var date = local.ToString(flags.HasFlag(FormatStyleFlags.AbbrevMonth) ? "MMM d" : "MMMM d", culture);
                var showYear = flags.HasFlag(FormatStyleFlags.ShowYear) || (!flags.HasFlag(FormatStyleFlags.NoYear) && local.Year != DateTime.Now.Year);
                parts.Add(showYear ? date + ", " + local.Year.ToString(culture) : date);
            }
            if (flags.HasFlag(FormatStyleFlags.ShowTime))
                parts.Add(local.ToString(culture.DateTimeFormat.ShortTimePattern, culture));
            return string.Join(", ", parts);
        }
    }
}

namespace Android.Text.Method
{
    public abstract class NumberKeyListener : Java.Lang.Object
    {
        /// <summary>The characters the keyboard lets through.</summary>
        public abstract char[] GetAcceptedChars();
    }

    public class DigitsKeyListener : NumberKeyListener
    {
        readonly char[] _accepted;
        DigitsKeyListener(string accepted) { _accepted = accepted.ToCharArray(); }
        public static DigitsKeyListener GetInstance(string accepted) => new DigitsKeyListener(accepted);
        public override char[] GetAcceptedChars() => _accepted;
    }
}

namespace Android.Webkit
{
    public class WebView : Android.Views.ViewGroup
    {
        public WebView(Context context) : base(context) { }
    }
}

namespace Android.Widget
{
    using Android.Views;

    public class TextView : View
    {
        Java.Lang.ICharSequence _text = new Android.Text.SpannableStringBuilder(string.Empty);

        public TextView(Context context) : base(context) { }

        public string Text
        {
            get => _text.ToString();
            set => _text = new Android.Text.SpannableStringBuilder(value);
        }

        public Java.Lang.ICharSequence TextFormatted
        {
            get => _text;
            set => _text = value ?? new Android.Text.SpannableStringBuilder(string.Empty);
        }

        public string Hint { get; set; }
        public Android.Text.InputTypes InputType { get; set; }
        public Typeface Typeface { get; set; }
        public TypefaceStyle TypefaceStyle { get; private set; }
        public Color CurrentTextColor { get; private set; }
        public Color CurrentHintTextColor { get; private set; }
        public float TextSize { get; private set; }
        public bool IncludeFontPadding { get; private set; } = true;
        public bool SelectAllOnFocus { get; private set; }

        /// <summary>
        /// The buffer type is ignored and the sequence is kept as given; Android copies it into a
        /// Spannable or Editable buffer when that type is asked for.
        /// </summary>
        public void SetText(Java.Lang.ICharSequence text, BufferType type) => TextFormatted = text;
        public void SetTextColor(Color color) => CurrentTextColor = color;
        public void SetHintTextColor(Color color) => CurrentHintTextColor = color;
        public void SetIncludeFontPadding(bool includepad) => IncludeFontPadding = includepad;
        public void SetSelectAllOnFocus(bool selectAllOnFocus) => SelectAllOnFocus = selectAllOnFocus;
        /// <summary>
        /// Nothing is stored, so the shadow set here cannot be read back, unlike Android, where
        /// ShadowRadius, ShadowDx, ShadowDy and ShadowColor return it.
        /// </summary>
        public void SetShadowLayer(float radius, float dx, float dy, Color color) { }

        /// <summary>Sets the size in the given unit; kept in pixels of the stand-in screen.</summary>
        public void SetTextSize(ComplexUnitType unit, float size)
            => TextSize = unit == ComplexUnitType.Px ? size : size * DisplayMetrics.HostScreen().Density;

        public void SetTypeface(Typeface tf, TypefaceStyle style)
        {
            Typeface = tf;
            TypefaceStyle = style;
        }

        public enum BufferType
        {
            Normal = 0,
            Spannable = 1,
            Editable = 2,
        }
    }

    public class EditText : TextView
    {
        public EditText(Context context) : base(context)
        {
            // The platform EditText pads its text; this is what renderers strip with RemovePadding.
            var padding = (int)(4 * DisplayMetrics.HostScreen().Density);
            SetPadding(padding, padding, padding, padding);
            Background = new InsetDrawable(new ColorDrawable(Color.Transparent), padding);
        }
    }

    public class Button : TextView
    {
        public Button(Context context) : base(context) { }
    }

    public class CompoundButton : Button
    {
        bool _checked;

        public CompoundButton(Context context) : base(context) { }

        public Drawable ButtonDrawable { get; set; } = new Drawable();

        public bool Checked
        {
            get => _checked;
            set
            {
                if (_checked == value) return;
                _checked = value;
                CheckedChange?.Invoke(this, new CheckedChangeEventArgs(value));
            }
        }

        public event EventHandler<CheckedChangeEventArgs> CheckedChange;

        public class CheckedChangeEventArgs : EventArgs
        {
            public CheckedChangeEventArgs(bool isChecked) { IsChecked = isChecked; }
            public bool IsChecked { get; }
        }
    }

    public class ImageView : View
    {
        public ImageView(Context context) : base(context) { }
        public Drawable Drawable { get; private set; }
        public void SetImageDrawable(Drawable drawable) => Drawable = drawable;
    }

    public class DatePicker : View
    {
        public DatePicker(Context context) : base(context) { }
        public DateTime DateTime { get; set; }
    }

    public enum ToastLength
    {
        Short = 0,
        Long = 1,
    }

    public class Toast : Java.Lang.Object
    {
        Toast(string text, ToastLength duration) { Text = text; Duration = duration; }
        public string Text { get; }
        public ToastLength Duration { get; }

        public static Toast MakeText(Context context, string text, ToastLength duration) => new Toast(text, duration);

        /// <summary>Shows the toast: the host reads it from HostDevice.Toasts.</summary>
        public void Show() => HostDevice.Toasts.Enqueue(this);
    }
}
