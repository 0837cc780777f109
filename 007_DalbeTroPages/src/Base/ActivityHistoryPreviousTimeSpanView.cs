using DalbeTro.Common.CustomControls;
using Xamarin.Forms;

namespace DalbeTro.Pages.Base
{
    /// <summary>
    /// In an activity's history, the time between this entry and the one before it; the binding
    /// context is the history row (ActivityHistoryItem).
    /// </summary>
    public class ActivityHistoryPreviousTimeSpanView : ContentView
    {
        public ActivityHistoryPreviousTimeSpanView()
        {
            var timeSpan = new SubtleLabel { HorizontalOptions = LayoutOptions.End };
            timeSpan.SetBinding(Label.TextProperty, "TimeSpanToPreviousActivityFormatted");
            Content = timeSpan;
        }
    }
}
