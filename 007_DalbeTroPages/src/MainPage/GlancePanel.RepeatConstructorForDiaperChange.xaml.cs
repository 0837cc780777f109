/*
 * A grid panel whose constructor builds its layout from XAML markup.
 */
using Xamarin.Forms;

namespace DalbeTro.Pages.MainPage {
  public partial class GlancePanel : Grid {
    public GlancePanel() {
      // Creates the XAML-declared child elements before anything can use them.
      InitializeComponent();
    }
  }
}
