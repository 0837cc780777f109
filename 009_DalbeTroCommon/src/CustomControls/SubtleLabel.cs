using DalbeTro.Common.CustomControls.Base;

namespace DalbeTro.Common.CustomControls
{
    /// <summary>
    /// Small secondary caption above a value. Its look comes from the app's implicit
    /// SubtleLabel style; the Android renderer removes the native padding.
    /// </summary>
    public class SubtleLabel : cLabel
    {
    }
}
