/*
 * Subclass of BoxView that adds no members or behaviour of its own.
 */
using Xamarin.Forms;

namespace DalbeTro.Common.CustomControls.Base
{
    public class cBoxView : BoxView
    {
        public cBoxView()
        {
        }
    }
}
