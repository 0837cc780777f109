/*
 * Defines a content view base for settings rows that exposes a command, a command parameter, a
 * bottom-separator flag and a separator margin as bindable properties, so derived rows can set
 * them from XAML or bindings. Each CLR property only reads or writes its backing BindableProperty.
 */
using Xamarin.Forms;

namespace DalbeTro.Pages.Settings.Common
{
    public class BaseSettingRowView : ContentView
    {
        /// <summary>
        /// The property is typed as the concrete Xamarin.Forms Command rather than ICommand, so
        /// only Command instances can be assigned or bound. Every property here defaults to one-way
        /// binding.
        /// </summary>
        public static readonly BindableProperty CommandProperty = BindableProperty.Create("Command", typeof(Command), typeof(BaseSettingRowView), (object)null, BindingMode.OneWay, null, null, null, null);
        public static readonly BindableProperty CommandParameterProperty = BindableProperty.Create("CommandParameter", typeof(object), typeof(BaseSettingRowView), (object)null, BindingMode.OneWay, null, null, null, null);
        /// <summary>
        /// Defaults to false, so a row shows no bottom separator unless it is set.
        /// </summary>
        public static readonly BindableProperty ShowBottomSeparatorProperty = BindableProperty.Create("ShowBottomSeparator", typeof(bool), typeof(BaseSettingRowView), false, BindingMode.OneWay, null, null, null, null);
        public static readonly BindableProperty SeparatorMarginProperty = BindableProperty.Create("SeparatorMargin", typeof(Thickness), typeof(BaseSettingRowView), (object)null, BindingMode.OneWay, null, null, null, null);

        public Command Command
        {
            get { return (Command)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        public object CommandParameter
        {
            get { return GetValue(CommandParameterProperty); }
            set { SetValue(CommandParameterProperty, value); }
        }

        public bool ShowBottomSeparator
        {
            get { return (bool)GetValue(ShowBottomSeparatorProperty); }
            set { SetValue(ShowBottomSeparatorProperty, value); }
        }

        public Thickness SeparatorMargin
        {
            get { return (Thickness)GetValue(SeparatorMarginProperty); }
            set { SetValue(SeparatorMarginProperty, value); }
        }
    }
}
