using FenraVel.ViewModels.Main;
using Xamarin.Forms;

namespace DalbeTro.Pages.MainPage.Parts
{
    /// <summary>
    /// One activity card of the journal. Its control template (JournalItemTemplate) draws the
    /// activity icon on the day's time line; the card's own content shows the entry's details.
    /// </summary>
    public class JournalItemView : ContentView
    {
        public static readonly BindableProperty BP_ActivityProperty = BindableProperty.Create(nameof(BP_Activity), typeof(JournalActivityItem), typeof(JournalItemView));
        public static readonly BindableProperty BP_IconSourceProperty = BindableProperty.Create(nameof(BP_IconSource), typeof(ImageSource), typeof(JournalItemView));

        public JournalActivityItem BP_Activity
        {
            get => (JournalActivityItem)GetValue(BP_ActivityProperty);
            set => SetValue(BP_ActivityProperty, value);
        }

        public ImageSource BP_IconSource
        {
            get => (ImageSource)GetValue(BP_IconSourceProperty);
            set => SetValue(BP_IconSourceProperty, value);
        }
    }
}
