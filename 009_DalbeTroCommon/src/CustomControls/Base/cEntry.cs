/*
 * Entry that carries a CustomKeyboardFlags value as a plain property.
 */
#region Using Directives

using Xamarin.Forms;

#endregion

namespace DalbeTro.Common.CustomControls.Base
{
    public class cEntry : Entry
    {
        public CustomKeyboardFlags CustomKeyboardFlags { get; set; }
    }
}
