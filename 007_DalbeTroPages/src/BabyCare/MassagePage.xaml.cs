/*
 * Loads the massage page's markup, then calls the inherited PostInit step.
 */
using DalbeTro.Pages.Base;

namespace DalbeTro.Pages.BabyCare
{
    public partial class MassagePage : ActivityMaintenancePage
    {
        public MassagePage()
        {
            InitializeComponent();
            this.PostInit();
        }
    }
}
