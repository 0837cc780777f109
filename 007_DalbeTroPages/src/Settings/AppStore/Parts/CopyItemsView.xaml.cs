/*
 * Displays a list of CopyItem objects; setting the bound list makes the view re-measure itself.
 * Header taps sent through ExpanderHeaderTappedCommand toggle an SfExpander. After a short delay
 * on the main thread, the handler re-measures the HTML label inside the expander, resets heights
 * and asks the enclosing ProductUpgradePage to resize. Each toggle is reported to analytics as an
 * opening or a closing. A separate command opens the native email composer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using FenraVel.Common.PCL.ViewModels.Settings.AppStore.CopyBuilderParts;
using FenraVel.Common.Services;
using Syncfusion.XForms.Expander;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DalbeTro.Pages.Settings.AppStore.Parts
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CopyItemsView : ContentView
    {
        public CopyItemsView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The change callback casts both the old and the new value to List&lt;CopyItem&gt; and
        /// forwards them to CopyItemsChanged.
        /// </summary>
        public static readonly BindableProperty BP_CopyItemsProperty = BindableProperty.Create(nameof(BP_CopyItems), typeof(List<CopyItem>), typeof(CopyItemsView), propertyChanged: (b, o, n) => ((CopyItemsView) b).CopyItemsChanged((List<CopyItem>) o, (List<CopyItem>) n));
        public List<CopyItem> BP_CopyItems
        {
            get => (List<CopyItem>) GetValue(BP_CopyItemsProperty);
            set => SetValue(BP_CopyItemsProperty, value);
        }
        
        /// <summary>
        /// The list re-measures for the new items (the bindable layout rebuilds the rows themselves).
        /// </summary>
        private void CopyItemsChanged(List<CopyItem> oldItems, List<CopyItem> newItems)
        {
            InvalidateMeasure();
        }

        /// <summary>
        /// The getter creates a new Command on every read, so each binding gets its own instance.
        /// </summary>
        public Command<object> ExpanderHeaderTappedCommand => new Command<object>(v => ExpanderHeaderTapped(v));

        public object ContactUsCommand => new Command(ContactUs);

        private void ContactUs()
        {
            GlobalServices.CommunicationService.OpenNativeEmail("support@app.example", "DalbeTro Care", string.Empty);
        }

        //Adjust height to fit in the sfExpander view
        private void ExpanderHeaderTapped(object viewAsObject)
        {
            // Any parameter that is not an SfExpander is ignored, and no analytics event is sent
            // for it.
            if (viewAsObject is SfExpander view)
            {
                //Toggle the expander bool
                view.IsExpanded = !view.IsExpanded;

                //Adjust the heights once the open view expaned
                Device.BeginInvokeOnMainThread(async () =>
                {
                    // Measuring waits 300 ms after the toggle, so the sizes are read after the
                    // expander has changed state.
                    await Task.Delay(300);
                    var stack = (StackLayout) view.Content;
                    // This throws if the content is not a StackLayout or if the stack has no
                    // HtmlLabel child.
                    var html = (VisualElement) stack.Children.First(c => c is LabelHtml.Forms.Plugin.Abstractions.HtmlLabel);

                    var viewWidth = view.Content.Width;
                    // The label is measured 8 units narrower than the content, with unbounded
                    // height; for example, 300 wide gives 292.
                    var width = viewWidth - 8;
                    var height = html.Measure(width, double.PositiveInfinity).Request.Height;

                    ////Resize the stacks containing the html labels
                    html.HeightRequest = height;
                    stack.ForceLayout();

                    //Resize the container view
                    //-1 allows the system to calculate the height on its own if the initial measure is wrong
                    HeightRequest = -1;

                    //ContentView height
                    ((Layout) view.Parent).ForceLayout();
                    ((Layout) view.Parent).HeightRequest = -1;

                    var element = (Element) view.Parent;
                    ProductUpgradePage productPage = null;
                    // The loop walks up the parent chain to the nearest ProductUpgradePage; if
                    // there is none, no resize call is made.
                    while (element != null)
                    {
                        if (element is ProductUpgradePage upPage)
                        {
                            productPage = upPage;
                            break;
                        }

                        element = element.Parent;
                    }

                    productPage?.ResizeViewsForBugFix();
                });

                
                //Analytics
                var cp = (((BindableObject) view.Header).BindingContext as CopyItem);
                // The analytics parameters stay null when the header's binding context is not a
                // CopyItem.
                Dictionary<string, string> parameters = null;
                if (cp != null)
                {
                    parameters = new Dictionary<string, string>()
                    {
                        {"Question", cp?.QuestionHtml}
                    };
                }
                
                // IsExpanded is read after the toggle, so true means the row has just been opened.
                GlobalServices.Analytics.TrackEvent("InAppPurchase", view.IsExpanded ? "Opening-FAQ" : "Closing-FAQ", parameters);
            }
        }
    }
}
