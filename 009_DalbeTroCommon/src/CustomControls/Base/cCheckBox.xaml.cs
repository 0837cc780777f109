/*
 * Holds the bindable properties behind a XAML-defined check box: label text, font size, checked
 * state, a three-state flag, line breaking, and two colors. Every property uses two-way binding,
 * so changes made through the control flow back to the bound source. Most properties only store
 * their value. The two color properties also write into the control's own resource dictionary
 * under fixed keys, so resource lookups within the control find the override before any inherited
 * value.
 */
namespace DalbeTro.Common.CustomControls.Base
{
	public partial class cCheckBox
	{
		public static readonly Xamarin.Forms.BindableProperty TextProperty = Xamarin.Forms.BindableProperty.Create(nameof(Text),
			typeof(string),
			typeof(cCheckBox),
			default(string),
			Xamarin.Forms.BindingMode.TwoWay);

		public string Text
		{
			get => (string)GetValue(TextProperty);
			set => SetValue(TextProperty, value);
		}

		public static readonly Xamarin.Forms.BindableProperty FontSizeProperty = Xamarin.Forms.BindableProperty.Create(nameof(FontSize),
			typeof(double),
			typeof(cCheckBox),
			Constants.FontSize.Medium,
			Xamarin.Forms.BindingMode.TwoWay);

		public double FontSize
		{
			get => (double)GetValue(FontSizeProperty);
			set => SetValue(FontSizeProperty, value);
		}

		public static readonly Xamarin.Forms.BindableProperty IsCheckedProperty = Xamarin.Forms.BindableProperty.Create(nameof(IsChecked),
			typeof(bool),
			typeof(cCheckBox),
			false,
			Xamarin.Forms.BindingMode.TwoWay);

		public bool IsChecked
		{
			get => (bool)GetValue(IsCheckedProperty);
			set => SetValue(IsCheckedProperty, value);
		}

		public static readonly Xamarin.Forms.BindableProperty IsThreeStateProperty = Xamarin.Forms.BindableProperty.Create(nameof(IsThreeState),
			typeof(bool),
			typeof(cCheckBox),
			false,
			Xamarin.Forms.BindingMode.TwoWay);

		public bool IsThreeState
		{
			get => (bool)GetValue(IsThreeStateProperty);
			set => SetValue(IsThreeStateProperty, value);
		}

		public static readonly Xamarin.Forms.BindableProperty CheckedColorProperty = Xamarin.Forms.BindableProperty.Create(nameof(CheckedColor),
			typeof(Xamarin.Forms.Color),
			typeof(cCheckBox),
			Xamarin.Forms.Color.Default,
			Xamarin.Forms.BindingMode.TwoWay,
			propertyChanged: OnCheckedColorChanged);

		public Xamarin.Forms.Color CheckedColor
		{
			get => (Xamarin.Forms.Color)GetValue(CheckedColorProperty);
			set => SetValue(CheckedColorProperty, value);
		}

		/// <summary>
		/// Color.Default means no override here. Any other color is stored locally under
		/// ColorPrimary. Setting Default removes that local entry, so lookups of the key fall back
		/// to a resource defined higher up, such as on a parent or the application.
		/// </summary>
		private static void OnCheckedColorChanged(Xamarin.Forms.BindableObject bindable, object oldvalue, object newvalue)
		{
			if (oldvalue == newvalue)
				return;

			if (!(bindable is cCheckBox myView))
				return;

			if (myView.CheckedColor != Xamarin.Forms.Color.Default)
				myView.Resources["ColorPrimary"] = myView.CheckedColor;
			else
				myView.Resources.Remove("ColorPrimary");
		}

		public static readonly Xamarin.Forms.BindableProperty UncheckedColorProperty = Xamarin.Forms.BindableProperty.Create(nameof(UncheckedColor),
			typeof(Xamarin.Forms.Color),
			typeof(cCheckBox),
			Xamarin.Forms.Color.Default,
			Xamarin.Forms.BindingMode.TwoWay,
			propertyChanged: OnUncheckedColorChanged);

		public Xamarin.Forms.Color UncheckedColor
		{
			get => (Xamarin.Forms.Color)GetValue(UncheckedColorProperty);
			set => SetValue(UncheckedColorProperty, value);
		}

		/// <summary>
		/// Mirrors OnCheckedColorChanged but uses the ColorSecondaryUnselected key. For example,
		/// setting Red adds the local entry, and setting Default afterwards deletes it again.
		/// </summary>
		private static void OnUncheckedColorChanged(Xamarin.Forms.BindableObject bindable, object oldvalue, object newvalue)
		{
			if (oldvalue == newvalue)
				return;

			if (!(bindable is cCheckBox myView))
				return;

			if (myView.UncheckedColor != Xamarin.Forms.Color.Default)
				myView.Resources["ColorSecondaryUnselected"] = myView.UncheckedColor;
			else
				myView.Resources.Remove("ColorSecondaryUnselected");
		}

		public static readonly Xamarin.Forms.BindableProperty LineBreakModeProperty = Xamarin.Forms.BindableProperty.Create(nameof(LineBreakMode),
			typeof(Xamarin.Forms.LineBreakMode),
			typeof(cCheckBox),
			Xamarin.Forms.LineBreakMode.WordWrap,
			Xamarin.Forms.BindingMode.TwoWay);

		public Xamarin.Forms.LineBreakMode LineBreakMode
		{
			get => (Xamarin.Forms.LineBreakMode)GetValue(LineBreakModeProperty);
			set => SetValue(LineBreakModeProperty, value);
		}

		/// <summary>
		/// InitializeComponent loads the XAML part of the class. The color callbacks do not run for
		/// default values, so the resource keys stay unset until a color is actually assigned.
		/// </summary>
		public cCheckBox()
		{
			InitializeComponent();
		}
	}
}
