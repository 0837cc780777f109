/*
 * Code-behind for a compiled XAML grid that exposes one of two editors, chosen by platform, as its
 * notes editor.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DalbeTro.Common.CustomControls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ActivityNotesView : Grid
    {
        public ActivityNotesView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Any platform other than Android, not only iOS, gets NotesiOS.
        /// </summary>
        public Base.cEditor NotesEditor => Device.RuntimePlatform == "Android" ? NotesAndroid : NotesiOS;
    }
}
