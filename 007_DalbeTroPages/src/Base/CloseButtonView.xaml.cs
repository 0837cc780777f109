/*
 * A close button view takes its command through a bindable property. It switches between a default
 * and an accent color scheme by overwriting entries in its own resource dictionary. A flag makes
 * each switch run once, so repeated calls leave the resources as they are.
 */
using Syncfusion.XForms.Border;

using Xamarin.Forms;

namespace DalbeTro.Pages.Base
{
    public partial class CloseButtonView : ContentView
    {
        #region Fields

        /// <summary>
        /// Tracks which scheme is in the resources. It starts false, so a first SetDefaultColors
        /// call returns without writing anything.
        /// </summary>
        bool _hasAccentColors;

        #endregion Fields

        #region Constructors

        public CloseButtonView()
        {
            InitializeComponent();
        }

        #endregion Constructors

        #region Properties

        public Command CloseCommand
        {
            get { return (Command)GetValue(CloseCommandProperty); }
            set { SetValue(CloseCommandProperty, value); }
        }

        #endregion Properties

        #region Methods

        public void SetDefaultColors()
        {
            if (!_hasAccentColors)
                return;

            // Overwrites the view-level entries under these two keys, which SetAccentColors also
            // writes.
            Resources["CloseBorderColor"] = Color.Transparent;
            Resources["CloseButtonColor"] = Color.White;
            _hasAccentColors = false;
        }

        public void SetAccentColors()
        {
            if (_hasAccentColors)
                return;

            // Reads accent values from the application resources at call time; a missing key there
            // makes the indexer throw.
            Resources["CloseBorderColor"] = Application.Current.Resources["PageBackgroundColor"];
            Resources["CloseButtonColor"] = Application.Current.Resources["TextEditColor"];
            _hasAccentColors = true;
        }

        #endregion Methods

        /// <summary>
        /// The default is null, so CloseCommand returns null until a command is set or bound.
        /// </summary>
        public static readonly BindableProperty CloseCommandProperty =
            BindableProperty.Create(propertyName: "CloseCommand",
                                        returnType: typeof(Command),
                                        declaringType: typeof(CloseButtonView),
                                        defaultValue: default(Command),
                                        defaultBindingMode: BindingMode.OneWay);
    }
}
