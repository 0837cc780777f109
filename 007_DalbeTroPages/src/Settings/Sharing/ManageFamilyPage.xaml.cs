/*
 * Builds a XAML-compiled settings page whose only logic runs when the page is detached from its
 * parent. It then checks that the globally selected child is still among the view model's child
 * settings and, after a one-second wait on the main thread, asks app settings to re-announce that
 * child.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using FenraVel.Common.Services;
using DalbeTro.Common.CustomControls.Base;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DalbeTro.Pages.Settings.Sharing
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ManageFamilyPage : cBasePage
    {
        public ManageFamilyPage()
        {
            this.InitializeComponent();
        }

        protected override void OnParentSet()
        {
            base.OnParentSet();

            /*
             * Set delay before refocusing on the selected child row
             * in the manage family page so the row can be displayed
             */
            if (this.Parent == null)
            {
                var selectedChildId = GlobalSettings.AppSettings.SelectedChild.ChildId;
                // FirstOrDefault yields null when no setting shares the id, so a child no longer
                // listed gets no notification.
                if (App.Locator.ManageFamilyViewModel.ShareSettings.ChildSettings.FirstOrDefault(c => c.ChildId == selectedChildId) != null)
                {
                    Device.BeginInvokeOnMainThread(async () =>
                                                   {
                                                       // The lambda is only queued, so OnParentSet returns
                                                       // immediately while the wait runs later.
                                                       await Task.Delay(1000);
                                                       App.Locator.AppSettings.RaiseINPCForSelectedChild();
                                                   });
                }
            }
        }
    }
}
