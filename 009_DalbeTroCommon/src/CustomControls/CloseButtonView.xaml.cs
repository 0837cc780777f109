/*
 * A close-button view with a bindable close command and two color schemes, applied by overwriting
 * the CloseBorderColor and CloseButtonColor entries in its own resources. A flag records which
 * scheme is applied, so each setter writes only when the scheme actually changes.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DalbeTro.Common.CustomControls
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class CloseButtonView : ContentView
	{
		/// <summary>
		/// Starts false, so SetDefaultColors writes nothing until SetAccentColors has run once.
		/// </summary>
		private bool _hasAccentColors;

		public CloseButtonView()
		{
			InitializeComponent();
		}

		#region BindableProperty

		public static readonly BindableProperty CloseCommandProperty =
			BindableProperty.Create("CloseCommand", typeof(Command), typeof(CloseButtonView));

		#endregion //BindableProperty



		#region Get/Set

		public Command CloseCommand
		{
			get { return (Command)GetValue(CloseCommandProperty); }
			set { SetValue(CloseCommandProperty, value); }
		}

		#endregion



		public void SetDefaultColors()
		{
			if (!_hasAccentColors)
				return;

			Resources["CloseBorderColor"] = Color.Transparent;
			Resources["CloseButtonColor"] = Color.White;

			_hasAccentColors = false;
		}

		public void SetAccentColors()
		{
			if (_hasAccentColors)
				return;

			// Copies the application-level values as they are at call time.
			Resources["CloseBorderColor"] = Application.Current.Resources["ColorPageBackgroundNoSaturation"];
			Resources["CloseButtonColor"] = Application.Current.Resources["TextEditColor"];

			_hasAccentColors = true;
		}
	}
}
