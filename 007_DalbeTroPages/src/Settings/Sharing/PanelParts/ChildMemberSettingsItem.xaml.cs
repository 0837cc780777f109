/*
 * A Xamarin.Forms content view takes a hex color string through a bindable property. On each
 * change to a different non-null value, it derives a theme color set from that color and the
 * current theme and writes it into the view's own resource dictionary.
 */
using DalbeTro.ThemeResources;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DalbeTro.Pages.Settings.Sharing.PanelParts
{
    /// <summary>
    /// Code-behind for ChildMemberSettingsItem
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ChildMemberSettingsItem : ContentView
    {
        #region Public Fields

        /// <summary>
        /// Defaults to null and flows one way from the binding source; its change callback is the
        /// only caller of RefreshColor.
        /// </summary>
        public static readonly BindableProperty BP_ColorProperty = BindableProperty.Create(
            nameof(BP_Color),
            typeof(string),
            typeof(ChildMemberSettingsItem),
            null,
            BindingMode.OneWay,
            propertyChanged: OnBP_ColorChanged);

        #endregion Public Fields

        #region Public Properties
        public string BP_Color
        {
            get { return (string)GetValue(BP_ColorProperty); }
            set { SetValue(BP_ColorProperty, value); }
        }

        #endregion Public Properties

        #region Private Static Methods

        private static void OnBP_ColorChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            // The parameters are typed object, so == compares references. It returns early
            // for the same string instance, and a null new value never reaches
            // RefreshColor.
            if (oldvalue == newvalue || newvalue == null)
                return;

            // A bindable of another type makes the cast null, and the null-conditional call then
            // skips the refresh.
            var child = bindable as ChildMemberSettingsItem;
            child?.RefreshColor();
        }

        #endregion Private Static Methods

        #region Public Constructors

        public ChildMemberSettingsItem()
        {
            InitializeComponent();
        }

        #endregion Public Constructors

        #region Private Methods

        #region Method - RefreshColor

        /// <summary>
        /// Parses the hex string with Color.FromHex and pairs it with the theme current at call
        /// time, so a later theme switch alone does not re-run this.
        /// </summary>
        private void RefreshColor()
        {
            ThemeColorSet themeColors = ColorResourceManager.GetThemeColorSet(Color.FromHex(BP_Color), ThemeManager.CurrentTheme);
            ColorResourceManager.UpdateResourcesInDictionary(Resources, themeColors);
        }

        #endregion Method - RefreshColor

        #endregion Private Methods
    }
}
