using FenraVel.ViewModels.Main.GlanceParts;
using Xamarin.Forms;

namespace DalbeTro.Pages.MainPage.Parts
{
    /// <summary>
    /// One activity card of the Glance tab. Its control template (GlanceItemTemplate) draws the
    /// icon, when the activity last occurred and its reminder; the card's own content shows
    /// the activity's totals.
    /// </summary>
    public class GlanceItemView : ContentView
    {
        public static readonly BindableProperty BP_GlanceItemProperty = BindableProperty.Create(nameof(BP_GlanceItem), typeof(GlanceItem), typeof(GlanceItemView));
        public static readonly BindableProperty BP_IconSourceProperty = BindableProperty.Create(nameof(BP_IconSource), typeof(ImageSource), typeof(GlanceItemView));
        public static readonly BindableProperty BP_DisplayDefaultDetailHeaderProperty = BindableProperty.Create(nameof(BP_DisplayDefaultDetailHeader), typeof(bool), typeof(GlanceItemView), true);

        public GlanceItem BP_GlanceItem
        {
            get => (GlanceItem)GetValue(BP_GlanceItemProperty);
            set => SetValue(BP_GlanceItemProperty, value);
        }

        public ImageSource BP_IconSource
        {
            get => (ImageSource)GetValue(BP_IconSourceProperty);
            set => SetValue(BP_IconSourceProperty, value);
        }

        public bool BP_DisplayDefaultDetailHeader
        {
            get => (bool)GetValue(BP_DisplayDefaultDetailHeaderProperty);
            set => SetValue(BP_DisplayDefaultDetailHeaderProperty, value);
        }
    }

    /// <summary>
    /// A health card (medication, condition) of the Glance tab, drawn by GlanceHealthItemTemplate
    /// with its header text over the card's content.
    /// </summary>
    public class GlanceHealthItemView : GlanceItemView
    {
        public static readonly BindableProperty BP_HeaderTextProperty = BindableProperty.Create(nameof(BP_HeaderText), typeof(string), typeof(GlanceHealthItemView));

        public string BP_HeaderText
        {
            get => (string)GetValue(BP_HeaderTextProperty);
            set => SetValue(BP_HeaderTextProperty, value);
        }
    }

    /// <summary>
    /// When a card's activity last occurred (or since when its session runs), drawn by
    /// GlanceItemLastOccurredPanelTemplate.
    /// </summary>
    public class GlanceItemLastOccurredPanel : TemplatedView
    {
        public static readonly BindableProperty BP_GlanceItemProperty = BindableProperty.Create(nameof(BP_GlanceItem), typeof(GlanceItem), typeof(GlanceItemLastOccurredPanel));
        public static readonly BindableProperty BP_LastOccurredOnLabelProperty = BindableProperty.Create(nameof(BP_LastOccurredOnLabel), typeof(string), typeof(GlanceItemLastOccurredPanel),
            FenraVel.Resx.Main.Locale_Glance.LastOccurred_Label);

        public GlanceItem BP_GlanceItem
        {
            get => (GlanceItem)GetValue(BP_GlanceItemProperty);
            set => SetValue(BP_GlanceItemProperty, value);
        }

        public string BP_LastOccurredOnLabel
        {
            get => (string)GetValue(BP_LastOccurredOnLabelProperty);
            set => SetValue(BP_LastOccurredOnLabelProperty, value);
        }
    }

    /// <summary>
    /// The card's next reminder (when, how long until or overdue), drawn by
    /// GlanceItemEventReminderPanelTemplate.
    /// </summary>
    public class GlanceItemEventReminderPanel : TemplatedView
    {
        public static readonly BindableProperty BP_GlanceItemProperty = BindableProperty.Create(nameof(BP_GlanceItem), typeof(GlanceItem), typeof(GlanceItemEventReminderPanel));

        public GlanceItem BP_GlanceItem
        {
            get => (GlanceItem)GetValue(BP_GlanceItemProperty);
            set => SetValue(BP_GlanceItemProperty, value);
        }
    }
}
