/*
 * A search box control that exposes a bindable search term and a bindable search command to its
 * XAML and host page. Its clear command empties the term and then runs the bound search command
 * with a null argument.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DalbeTro.Common.CustomControls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class cSearchBox : StackLayout
    {
        private Command _clearSearchTextCommand;

        #region "BP"

        /// <summary>
        /// Defaults to null and takes values one way from the binding source unless the consumer's
        /// binding sets another mode.
        /// </summary>
        public static readonly BindableProperty BP_SearchTermProperty =
            BindableProperty.Create(
                "BP_SearchTerm",
                typeof(string),
                typeof(cSearchBox),
                defaultValue: null,
                defaultBindingMode: BindingMode.OneWay);

        /// <summary>
        /// Holds the command that clearing runs; while it stays null, clearing only empties the
        /// term.
        /// </summary>
        public static readonly BindableProperty BP_PerformSearchCommandProperty =
            BindableProperty.Create(
                "BP_PerformSearchCommand",
                typeof(GalaSoft.MvvmLight.Command.RelayCommand),
                typeof(cSearchBox),
                defaultValue: null,
                defaultBindingMode: BindingMode.OneWay);

        #endregion
        public cSearchBox()
        {
            InitializeComponent();
        }

        public string BP_SearchTerm
        {
            get => (string)GetValue(BP_SearchTermProperty);
            set => SetValue(BP_SearchTermProperty, value);
        }

        public GalaSoft.MvvmLight.Command.RelayCommand BP_PerformSearchCommand
        {
            get => (GalaSoft.MvvmLight.Command.RelayCommand)GetValue(BP_PerformSearchCommandProperty);
            set 
            { 
                SetValue(BP_PerformSearchCommandProperty, value);
            }
        }

        /// <summary>
        /// Created on first access and reused on each later access.
        /// </summary>
        public Command ClearSearchTextCommand => _clearSearchTextCommand ?? (_clearSearchTextCommand = new Command(ClearSearch));

        private void ClearSearch()
        {
            // Emptied before the search command executes, so the search runs after the term is
            // already empty.
            BP_SearchTerm = string.Empty;
            BP_PerformSearchCommand?.Execute(null);
        }
    }
}
