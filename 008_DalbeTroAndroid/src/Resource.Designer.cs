#pragma warning disable 1591

namespace DalbeTro.Android
{
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Android.Build.Tasks", "13.2.2.120")]
    public partial class Resource
    {
        static Resource()
        {
            global::Android.Runtime.ResourceIdManager.UpdateIdValues();
        }

        public partial class Drawable
        {
            // aapt resource value: 0x7f080000
            public const int ic_iconposter = 2131230720;

            // aapt resource value: 0x7f080001
            public const int ic_stat_app_icon = 2131230721;

            private Drawable()
            {
            }
        }

        public partial class Font
        {
            // aapt resource value: 0x7f090000
            public const int OpenSans_Bold = 2131296256;

            // aapt resource value: 0x7f090001
            public const int OpenSans_Regular = 2131296257;

            private Font()
            {
            }
        }

        public partial class Id
        {
            // aapt resource value: 0x7f0a0000
            public const int sliding_tabs = 2131361792;

            private Id()
            {
            }
        }

        public partial class String
        {
            // aapt resource value: 0x7f120000
            public const int ra_default_web_client_id = 2131886080;

            private String()
            {
            }
        }

        public partial class Style
        {
            // aapt resource value: 0x7f140000
            public const int DialogAnimation = 2132017152;

            private Style()
            {
            }
        }
    }
}
#pragma warning restore 1591
