/*
 * Code-behind for a help FAQ page that loads its XAML layout, logs one analytics page-navigation
 * event each time it is constructed, and reruns the view model's search when the chip selection
 * changes.
 */
using FenraVel.Common.PCL.ViewModels.Settings.Help;
using FenraVel.Common.Services;
using DalbeTro.Common;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DalbeTro.Pages.Settings.Help
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HelpFaqPage
    {
        #region | Constructors |

        public HelpFaqPage()
        {
            InitializeComponent();
            
            GlobalServices.Analytics.TrackPageNavigation("Help-FAQ");
        }

        #endregion

        #region | WIRED EVENTS |

        /// <summary>
        /// Does nothing when the binding context is null or is not a HelpFaqViewModel.
        /// </summary>
        private void SfChipGroup_OnSelectionChanged(object sender, Syncfusion.Buttons.XForms.SfChip.SelectionChangedEventArgs e)
        {
            (BindingContext as HelpFaqViewModel)?.PerformSearch();
        }

        #endregion
    }
}
