/*
 * Builds the page's markup-defined UI and reports the page to the analytics service under a fixed
 * name.
 */
using FenraVel.Common.Services;
using DalbeTro.Common.CustomControls.Base;

namespace DalbeTro.Pages.MilkBank
{
  public partial class MilkBankTransferNewInventoryDetailsPage : cBasePage
  {
    public MilkBankTransferNewInventoryDetailsPage()
    {
      InitializeComponent();
      // Runs once per constructed instance, after the UI is built.
      GlobalServices.Analytics.TrackPageNavigation("MilkBankTransferNewInventory");
    }
  }
}
