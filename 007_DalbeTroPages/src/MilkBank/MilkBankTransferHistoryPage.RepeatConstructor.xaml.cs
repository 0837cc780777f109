using DalbeTro.Common.CustomControls.Base;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DalbeTro.Pages.MilkBank
{
    #region Classes

    /// <summary>
    /// Class MilkBankTransferHistoryPage.
    /// Implements the <see cref="DalbeTro.Common.CustomControls.Base.cBasePage" />
    /// </summary>
    /// <seealso cref="DalbeTro.Common.CustomControls.Base.cBasePage" />
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MilkBankTransferHistoryPage : cBasePage
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="MilkBankTransferHistoryPage"/> class.
        /// </summary>
        public MilkBankTransferHistoryPage()
        {
            // Builds the page from its compiled XAML markup and assigns the named elements, so it
            // must run before any code in this constructor or later uses those elements.
            this.InitializeComponent();
        }

        #endregion Constructors
    }

    #endregion Classes
}
