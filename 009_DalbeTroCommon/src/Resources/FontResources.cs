/*
 * Holds the app's shared fonts as static fields, each chosen per platform through
 * Device.OnPlatform when the class is first used. Some fields pick a named typeface per platform,
 * while others vary only the system font size. WinPhone sizes are consistently larger.
 */
using Xamarin.Forms;

namespace DalbeTro.Common.Resources
{
    public static class FontResources
    {
        /// <summary>
        /// Named thin or light typefaces: 42 on iOS and Android, 48 on WinPhone.
        /// </summary>
        public static readonly Font BabyNameHuge = Device.OnPlatform<Font>(
            iOS: Font.OfSize("HelveticaNeue-Light", 42),
            Android: Font.OfSize("Roboto Thin", 42),
            WinPhone: Font.OfSize("Segoe WP Light", 48));

        /// <summary>
        /// The only font with one size on every platform.
        /// </summary>
        public static readonly Font Title = Font.SystemFontOfSize(42);

        public static readonly Font Header = Font.SystemFontOfSize(
            Device.OnPlatform(
                iOS: 16,
                Android: 16,
                WinPhone: 26));

        public static readonly Font Subheader = Font.SystemFontOfSize(
            Device.OnPlatform(
                iOS: 12,
                Android: 14,
                WinPhone: 24));

        public static readonly Font Standard = Font.SystemFontOfSize(
            Device.OnPlatform(
                iOS: 12,
                Android: 12,
                WinPhone: 22));

        public static readonly Font Small = Font.SystemFontOfSize(
            Device.OnPlatform(
                iOS: 10,
                Android: 10,
                WinPhone: 16));

        /// <summary>
        /// Size 11 everywhere; only the typeface differs by platform.
        /// </summary>
        public static readonly Font TileLabel = Device.OnPlatform<Font>(iOS: Font.OfSize("HelveticaNeue-Light", 11),
            Android: Font.OfSize("Roboto Light", 11),
            WinPhone: Font.OfSize("Segoe WP Light", 11));

        public static readonly Font Button = Font.SystemFontOfSize(
            Device.OnPlatform(
                iOS: 11,
                Android: 11,
                WinPhone: 18));
    }
}
