/*
 * Code-behind for a Grid-based panel whose layout comes from compiled XAML, which the constructor
 * loads through InitializeComponent.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DalbeTro.Pages.MainPage
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class StatSummaryPanel : Grid
    {
        #region Constructor/Destructor

        public StatSummaryPanel()
        {
            InitializeComponent();
        }

        #endregion
    }
}
