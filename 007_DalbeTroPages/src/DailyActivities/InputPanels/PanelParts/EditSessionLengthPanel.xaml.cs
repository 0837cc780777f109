/*
 * Provides a grid panel for editing a time span as minutes and seconds text fields, reporting the
 * outcome through callbacks the caller supplies. The constructor stores the success and cancel
 * actions, builds the XAML tree, then fills the fields from the given time. The success command
 * parses both fields back into a TimeSpan for the success action, while the cancel command only
 * runs the cancel action. Dispose clears both callbacks, after which either command does nothing.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DalbeTro.Pages.DailyActivities.InputPanels.PanelParts
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EditSessionLengthPanel : Grid, IDisposable
    {
        private Action<TimeSpan> _successAction;
        private Action _cancelAction;

        public EditSessionLengthPanel(TimeSpan time, Action<TimeSpan> successAction, Action cancelAction) : this(time, successAction, cancelAction, false)
        {
            
        }

        public EditSessionLengthPanel(TimeSpan time, Action<TimeSpan> successAction, Action cancelAction, bool hideSeconds)
        {
            _successAction = successAction;
            _cancelAction = cancelAction;

            // Must run before the field assignments below, since Seconds, Minutes and the labeled
            // contents come from the XAML tree.
            InitializeComponent();

            // Minutes show the floored total, so hours fold in: 1h 5m 30s shows 65 minutes and 30
            // seconds.
            Seconds.Text = time.Seconds.ToString();
            Minutes.Text = Math.Floor(time.TotalMinutes).ToString();

            if (hideSeconds)
            {
                SecondsLabeledContent.IsVisible = false;
                SecondsLabeledContent.WidthRequest = 80;
                SecondsLabeledContent.HorizontalOptions = LayoutOptions.Center;
                Grid.SetColumnSpan(MinutesLabeledContent, 2);
            }

            if (Resources == null)
            {
                Resources = new ResourceDictionary();
            }
            Resources.Add("SelectedChildColorSemiTransparent", App.Locator.SelectedChildColor.MultiplyAlpha(0.5));
        }


        public Command OnSuccessCommand => new Command(SuccessCommand);
        private void SuccessCommand()
        {
            var tmpMinutes = 0;
            var tmpSeconds = 0;

            // Unparsable text leaves 0, and seconds above 59 roll over in the TimeSpan
            // constructor, so 1 minute 90 seconds becomes 2:30.
            int.TryParse(Minutes.Text, out tmpMinutes);
            int.TryParse(Seconds.Text, out tmpSeconds);

            _successAction?.Invoke(new TimeSpan(0, 0, tmpMinutes, tmpSeconds));
        }

        public Command OnCancelAction => new Command(CancelAction);
        private void CancelAction()
        {
            _cancelAction?.Invoke();
        }

        public void Dispose()
        {
            _successAction = null;
            _cancelAction = null;
        }
    }
}
