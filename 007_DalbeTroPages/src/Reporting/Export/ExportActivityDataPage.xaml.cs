/*
 * Sets the page title once at construction by filling a localized format string with the bound
 * view model's activity name.
 */
#region Namespaces

using FenraVel.ViewModels.Base.Interfaces;
using DalbeTro.Common.CustomControls.Base;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
#endregion

namespace DalbeTro.Pages.Reporting.Export
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ExportActivityDataPage : cBasePage
    {
        #region - Constructors -

        public ExportActivityDataPage()
        {
            // Must run first, since a binding context declared in the XAML exists only after this
            // call.
            InitializeComponent();

            //Apply Title
            IExportActivityViewModel thisVM = this.BindingContext as IExportActivityViewModel;
            // Stays empty when no matching view model is bound, so the title still formats.
            string activityName = string.Empty;

            if (thisVM != null)
            {
                activityName = thisVM.ActivityName;
            }

            // Assigned once here; later activity name changes don't update it.
            this.Title = string.Format(FenraVel.Resx.Reporting.Export.Locale_ExportActivity.PageTitle, activityName);
        }

        #endregion
    }
}
