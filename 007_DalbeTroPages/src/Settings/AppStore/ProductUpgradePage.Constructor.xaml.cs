/*
 * Defines the parameterless constructor of a partial Xamarin.Forms page derived from cBasePage,
 * which only loads the page's XAML-declared layout.
 */
using FenraVel;
using FenraVel.Common;
using FenraVel.Resx.Settings.AppStore;
using DalbeTro.Common;
using DalbeTro.Common.CustomControls.Base;
using DalbeTro.Common.Resources.Converters;
using DalbeTro.Common.Resources.Extensions;
using Xamarin.Forms;

namespace DalbeTro.Pages.Settings.AppStore
{
    public partial class ProductUpgradePage : cBasePage
    {
        #region Public Methods

        public ProductUpgradePage()
        {
            // Builds the controls declared in the XAML; named elements stay null until this
            // returns.
            InitializeComponent();
        }

        #endregion
    }
}
