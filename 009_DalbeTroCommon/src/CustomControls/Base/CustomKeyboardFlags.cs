/*
 * Two keyboard choices; Default comes first, so it is the zero value.
 */
namespace DalbeTro.Common.CustomControls.Base
{
    public enum CustomKeyboardFlags
    {
        Default,
        Name,
    }
}
