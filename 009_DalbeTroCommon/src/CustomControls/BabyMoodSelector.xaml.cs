/*
 * A FlexLayout control, laid out by its XAML, that exposes the selected baby mood as one bindable
 * property, two-way by default.
 */
using FenraVel.Models.Enums.BabyCare;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DalbeTro.Common.CustomControls
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class BabyMoodSelector : FlexLayout
	{
		/// <summary>
		/// Unless set, the mood is the enum's default value.
		/// </summary>
		public static readonly BindableProperty BP_BabyMoodProperty = BindableProperty.Create(nameof(BP_BabyMood), typeof(BabyMoodEnum), typeof(BabyMoodSelector), defaultBindingMode: BindingMode.TwoWay, defaultValue: default(BabyMoodEnum));

        public BabyMoodSelector()
		{
			InitializeComponent();
        }

        /// <summary>
        /// Reads and writes go through the bindable property, so bindings see every change.
        /// </summary>
        public BabyMoodEnum BP_BabyMood
        {
            get => (BabyMoodEnum)GetValue(BP_BabyMoodProperty);
            set => SetValue(BP_BabyMoodProperty, value);
        }
    }
}
