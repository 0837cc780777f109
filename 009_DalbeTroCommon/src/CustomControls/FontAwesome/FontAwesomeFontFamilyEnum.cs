/*
 * Font Awesome family choice; Unknown is zero, so unset values read as Unknown.
 */
namespace DalbeTro.Common.CustomControls.FontAwesome
{
    public enum FontAwesomeFontFamilyEnum
    {
        Unknown,
        Light,
        Regular,
        Solid,
        Custom,
    }
}
