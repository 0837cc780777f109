/*
 * Builds the visual tree for a day header: a bold, centred label bound to the item's DayFormatted
 * text sits above a thin separator in a two-row grid. That grid is wrapped in a borderless tile
 * with rounded top corners and then in a padded ContentView. Colours and fonts are dynamic
 * resources, so they follow later resource changes. The separator margin is read once, through
 * FindStaticResource. Each call to LoadDataTemplate returns a new, independent tree.
 */
using Xamarin.Forms;

namespace DalbeTro.Pages.MainPage
{
	public partial class DailyJournalPanel : global::Xamarin.Forms.Grid
	{
		private sealed partial class DayHeaderTemplate
		{
			internal object LoadDataTemplate()
			{
				var dayLabel = new global::DalbeTro.Common.CustomControls.Base.cLabel();
				// The path is resolved against the BindingContext the list assigns to each header
				// item.
				dayLabel.SetBinding(global::Xamarin.Forms.Label.TextProperty, "DayFormatted");
				dayLabel.SetDynamicResource(global::Xamarin.Forms.Label.TextColorProperty, "ColorTertiaryLabel");
				dayLabel.SetValue(global::Xamarin.Forms.Label.FontSizeProperty, global::DalbeTro.Common.Constants.FontSize.ExtraExtraLarge);
				dayLabel.SetDynamicResource(global::Xamarin.Forms.Label.FontFamilyProperty, "FontFamilyLabelBold");
				dayLabel.SetValue(global::Xamarin.Forms.Label.FontAttributesProperty, global::Xamarin.Forms.FontAttributes.Bold);
				dayLabel.SetValue(global::Xamarin.Forms.Label.CharacterSpacingProperty, 0.35);
				dayLabel.SetValue(global::Xamarin.Forms.View.HorizontalOptionsProperty, global::Xamarin.Forms.LayoutOptions.Center);
				dayLabel.SetValue(global::Xamarin.Forms.View.MarginProperty, new global::Xamarin.Forms.Thickness(0d, 10d, 0d, 8d));

				var separator = new global::Xamarin.Forms.BoxView();
				// Row 1 places the separator under the label, which stays in the default row 0.
				global::Xamarin.Forms.Grid.SetRow(separator, 1);
				separator.SetDynamicResource(global::Xamarin.Forms.BoxView.ColorProperty, "ColorSecondaryUnselected");
				separator.HeightRequest = 1.8;
				// Android gets radius 4, iOS gets radius 2, and any other platform gets the
				// default (zero) radius.
				if (global::Xamarin.Forms.Device.RuntimePlatform == global::Xamarin.Forms.Device.Android)
					separator.CornerRadius = new global::Xamarin.Forms.CornerRadius(4d);
				else if (global::Xamarin.Forms.Device.RuntimePlatform == global::Xamarin.Forms.Device.iOS)
					separator.CornerRadius = new global::Xamarin.Forms.CornerRadius(2d);
				else
					separator.CornerRadius = default(global::Xamarin.Forms.CornerRadius);
				// This lookup runs while the tree is built, so a missing key throws
				// KeyNotFoundException from here, and a value that is not a Thickness fails the
				// cast.
				separator.Margin = (global::Xamarin.Forms.Thickness)FindStaticResource("SeparatorMargin");

				var grid = new global::Xamarin.Forms.Grid();
				grid.RowSpacing = 0d;
				grid.RowDefinitions.Add(new global::Xamarin.Forms.RowDefinition { Height = global::Xamarin.Forms.GridLength.Auto });
				grid.RowDefinitions.Add(new global::Xamarin.Forms.RowDefinition { Height = global::Xamarin.Forms.GridLength.Auto });
				grid.Children.Add(dayLabel);
				grid.Children.Add(separator);

				var border = new global::Syncfusion.XForms.Border.SfBorder();
				border.SetValue(global::Syncfusion.XForms.Border.SfBorder.BorderThicknessProperty, new global::Xamarin.Forms.Thickness(0d));
				border.SetValue(global::Syncfusion.XForms.Border.SfBorder.BorderWidthProperty, 0d);
				border.SetDynamicResource(global::Syncfusion.XForms.Border.SfBorder.BackgroundColorProperty, "ColorTileBackground");
				// In SfBorder this Thickness carries corner radii, so 12, 12, 0, 0 rounds only the
				// two top corners.
				border.SetValue(global::Syncfusion.XForms.Border.SfBorder.CornerRadiusProperty, new global::Xamarin.Forms.Thickness(12d, 12d, 0d, 0d));
				border.SetValue(global::Xamarin.Forms.ContentView.ContentProperty, grid);

				var container = new global::Xamarin.Forms.ContentView();
				container.Padding = new global::Xamarin.Forms.Thickness(12d, 17d, 12d, 0d);
				container.Content = border;
				return container;
			}

			private object FindStaticResource(string key)
			{
				object value;
				if (parentValues != null)
				{
					// Entries are checked in enumeration order and the first match wins. Each
					// entry may be a VisualElement whose Resources are searched, or a bare
					// ResourceDictionary.
					foreach (object parent in parentValues)
					{
						var element = parent as global::Xamarin.Forms.VisualElement;
						if (element != null && element.Resources != null && element.Resources.TryGetValue(key, out value))
							return value;
						var dictionary = parent as global::Xamarin.Forms.ResourceDictionary;
						if (dictionary != null && dictionary.TryGetValue(key, out value))
							return value;
					}
				}
				// Application-wide resources are the fallback; a null Application.Current skips
				// this step.
				var application = global::Xamarin.Forms.Application.Current;
				if (application != null && application.Resources != null && application.Resources.TryGetValue(key, out value))
					return value;
				throw new global::System.Collections.Generic.KeyNotFoundException("StaticResource not found for key " + key);
			}
		}
	}
}
