// Stand-in for the AndroidX libraries (AppCompat, Core) and Google.Android.Material that the Android head
// calls: AppCompat activity, alert dialogs and widgets, notification builder and manager, file provider,
// fonts, tab layout and badges.
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Views;
using Android.Widget;

namespace AndroidX.AppCompat.App
{
    public class AppCompatActivity : Activity
    {
    }

    /// <summary>An alert dialog: title, message and up to three buttons; its title view is found by the "alertTitle" id.</summary>
    public class AlertDialog : Dialog
    {
        readonly TextView _titleView;

        AlertDialog(Context context, string title, string message, bool cancelable) : base(context)
        {
            Title = title;
            Message = message;
            Cancelable = cancelable;
            _titleView = new TextView(context) { Text = title, Id = context.Resources.GetIdentifier("alertTitle", "id", context.PackageName) };
        }

        public string Title { get; }
        public string Message { get; }
        public bool Cancelable { get; }

        /// <summary>
        /// Only the title view is searched, so only the alertTitle id finds anything; on Android
        /// the dialog's other views, its buttons and message included, can be found as well.
        /// </summary>
        public override T FindViewById<T>(int id) => _titleView.FindViewById<T>(id);

        public class Builder : Java.Lang.Object
        {
            readonly Context _context;
            readonly List<Tuple<DialogButtonType, string, EventHandler<DialogClickEventArgs>>> _buttons = new List<Tuple<DialogButtonType, string, EventHandler<DialogClickEventArgs>>>();
            string _title;
            string _message;
            bool _cancelable = true;

            public Builder(Context context) { _context = context; }

            public Builder SetTitle(string title) { _title = title; return this; }
            public Builder SetMessage(string message) { _message = message; return this; }
            public Builder SetCancelable(bool cancelable) { _cancelable = cancelable; return this; }
            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler) => Button(DialogButtonType.Positive, text, handler);
            public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler) => Button(DialogButtonType.Negative, text, handler);
            public Builder SetNeutralButton(string text, EventHandler<DialogClickEventArgs> handler) => Button(DialogButtonType.Neutral, text, handler);

            Builder Button(DialogButtonType which, string text, EventHandler<DialogClickEventArgs> handler)
            {
                _buttons.Add(Tuple.Create(which, text, handler));
                return this;
            }

            public AlertDialog Create()
            {
                var dialog = new AlertDialog(_context, _title, _message, _cancelable);
                foreach (var button in _buttons)
                    dialog.SetButton((int)button.Item1, button.Item2, button.Item3);
                return dialog;
            }
        }
    }
}

namespace AndroidX.AppCompat.Widget
{
    public class AppCompatCheckBox : CompoundButton
    {
        public AppCompatCheckBox(Context context) : base(context) { }
    }

    public class SwitchCompat : CompoundButton
    {
        public SwitchCompat(Context context) : base(context) { }
        public Drawable ThumbDrawable { get; set; } = new Drawable();
        public Drawable TrackDrawable { get; set; } = new Drawable();
    }
}

namespace AndroidX.Core.App
{
    public class NotificationCompat : Java.Lang.Object
    {
        public const int PriorityMax = 2;
        public const int VisibilityPublic = 1;
        public const string ExtraBigText = "android.bigText";

        public abstract class Style : Java.Lang.Object
        {
            internal abstract void Apply(Bundle extras);
        }

        public class BigTextStyle : Style
        {
            string _bigText;
            public BigTextStyle() { }
            public BigTextStyle BigText(string cs) { _bigText = cs; return this; }
            internal override void Apply(Bundle extras) => extras.PutString(ExtraBigText, _bigText);
        }

        /// <summary>Builds a Notification; title and text go into its extras as on Android.</summary>
        public class Builder : Java.Lang.Object
        {
            readonly string _channelId;
            readonly Bundle _extras = new Bundle();
            string _title;
            string _text;
            Style _style;
            PendingIntent _contentIntent;
            int _smallIcon;
            int _priority;
            long _when = Java.Lang.JavaSystem.CurrentTimeMillis();
            bool _autoCancel;
            bool _ongoing;

            public Builder(Context context) { }
            public Builder(Context context, string channelId) { _channelId = channelId; }

            public Builder SetAutoCancel(bool autoCancel) { _autoCancel = autoCancel; return this; }
            public Builder SetContentIntent(PendingIntent intent) { _contentIntent = intent; return this; }
            public Builder SetContentText(string text) { _text = text; return this; }
            public Builder SetContentTitle(string title) { _title = title; return this; }
            /// <summary>
            /// The defaults are dropped, and so are the arguments of SetShowWhen, SetSound,
            /// SetUsesChronometer and SetVisibility below; the AndroidX builder keeps them on the
            /// notification.
            /// </summary>
            public Builder SetDefaults(int defaults) => this;
            public Builder SetExtras(Bundle extras) { if (extras != null) _extras.PutAll(extras); return this; }
            public Builder SetOngoing(bool ongoing) { _ongoing = ongoing; return this; }
            public Builder SetPriority(int pri) { _priority = pri; return this; }
            public Builder SetShowWhen(bool show) => this;
            public Builder SetSmallIcon(int icon) { _smallIcon = icon; return this; }
            public Builder SetSound(Android.Net.Uri sound) => this;
            public Builder SetStyle(Style style) { _style = style; return this; }
            public Builder SetUsesChronometer(bool b) => this;
            public Builder SetVisibility(int visibility) => this;
            public Builder SetWhen(long when) { _when = when; return this; }

            public Notification Build()
            {
                var extras = new Bundle(_extras);
                if (_title != null) extras.PutString(Notification.ExtraTitle, _title);
                if (_text != null) extras.PutString(Notification.ExtraText, _text);
                _style?.Apply(extras);
                var flags = (_autoCancel ? NotificationFlags.AutoCancel : 0) | (_ongoing ? NotificationFlags.OngoingEvent : 0);
                return new Notification
                {
                    Extras = extras, Flags = flags, ChannelId = _channelId, ContentIntent = _contentIntent,
                    SmallIcon = _smallIcon, When = _when, Priority = _priority,
                };
            }
        }
    }

    /// <summary>Posts through the device's NotificationManager.</summary>
    public class NotificationManagerCompat : Java.Lang.Object
    {
        NotificationManagerCompat() { }
        public static NotificationManagerCompat From(Context context) => new NotificationManagerCompat();
        public void Notify(int id, Notification notification) => HostDevice.NotificationManager.Notify(id, notification);
    }
}

namespace AndroidX.Core.Content
{
    public class FileProvider : Java.Lang.Object
    {
        /// <summary>A content: URI through which other apps may read the file.</summary>
        public static Android.Net.Uri GetUriForFile(Context context, string authority, Java.IO.File file)
            => Android.Net.Uri.Parse($"content://{authority}/{Uri.EscapeDataString(System.IO.Path.GetFileName(file.Path))}");
    }
}

namespace AndroidX.Core.Content.Resources
{
    /// <summary>
    /// GetFont reads an asset named font/ followed by the id in decimal, instead of the font
    /// resource that the id names.
    /// </summary>
    public static class ResourcesCompat
    {
        /// <summary>The font resource by id; no font file is needed on the stand-in host.</summary>
        public static Typeface GetFont(Context context, int id) => Typeface.CreateFromAsset(context.Assets, "font/" + id);
    }
}

namespace Google.Android.Material.Badge
{
    public class BadgeDrawable : Drawable
    {
        public int BackgroundColor { get; set; }
        public int BadgeTextColor { get; set; }
        public int Number { get; set; }
    }
}

namespace Google.Android.Material.Tabs
{
    using Google.Android.Material.Badge;

    public class TabLayout : ViewGroup
    {
        readonly List<Tab> _tabs = new List<Tab>();

        public TabLayout(Context context) : base(context) { }

        /// <summary>
        /// Nothing here adds to the tab list, so TabCount stays 0 and SelectedTabPosition stays -1,
        /// whereas Material's TabLayout gains tabs through NewTab and AddTab.
        /// </summary>
        public int TabCount => _tabs.Count;
        public int SelectedTabPosition { get; private set; } = -1;

        public Tab GetTabAt(int index) => index >= 0 && index < _tabs.Count ? _tabs[index] : null;

        public class Tab : Java.Lang.Object
        {
            internal Tab(Context context)
            {
                View = new TabView(context);
                View.AddView(new TextView(context));
            }

            public TabView View { get; }
            public BadgeDrawable Badge { get; private set; }
            public BadgeDrawable OrCreateBadge => Badge ?? (Badge = new BadgeDrawable());
            public void RemoveBadge() => Badge = null;

            public string Text
            {
                get => ((TextView)View.GetChildAt(0)).Text;
                set => ((TextView)View.GetChildAt(0)).Text = value;
            }
        }

        public class TabView : ViewGroup
        {
            public TabView(Context context) : base(context) { }
        }
    }
}
