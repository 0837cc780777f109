/*
 * Builds a product card in code: a rounded border that holds a four-row grid with a feature tag, a
 * tinted title band, a price and a transparent tap layer on top. Every text, visibility and
 * command comes from a TemplateBinding to a BP_ property of the templated parent, so the card
 * shows whatever the control using this template sets. Fonts, colors and the converter are looked
 * up by key through FindResource, which searches parentValues first, then application resources,
 * and throws when the key is absent.
 */
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using DalbeTro.Common.CustomControls.Base;
using GalaSoft.MvvmLight.Command;
using DalbeTro.Common;
using FenraVel.Common.PCL.Models;
using Syncfusion.XForms.Border;

namespace DalbeTro.Pages.Settings.AppStore
{
	[XamlCompilation (XamlCompilationOptions.Compile)]
	public partial class ProductUpgradePageTest : cBasePage
	{
		private sealed partial class pf
		{
			/// <summary>
			/// Each call creates a new element tree, so each templated item gets its own labels and
			/// gesture recognizer.
			/// </summary>
			internal object LoadDataTemplate ()
			{
				var border = new SfBorder {
					WidthRequest = 128,
					BorderWidth = 0,
					BackgroundColor = Color.WhiteSmoke,
					VerticalOptions = LayoutOptions.Center,
					HorizontalOptions = LayoutOptions.CenterAndExpand,
					Padding = new Thickness (0),
					CornerRadius = new Thickness (8),
				};

				// Rows 1 and 3 split the height left after the auto-sized tag row in a ratio of
				// 1.8 to 1, so the title band gets 1.8 of every 2.8 parts, about 64%.
				var grid = new Grid { RowSpacing = 0 };
				grid.RowDefinitions.Add (new RowDefinition { Height = GridLength.Auto });
				grid.RowDefinitions.Add (new RowDefinition { Height = new GridLength (1.8, GridUnitType.Star) });
				grid.RowDefinitions.Add (new RowDefinition { Height = new GridLength (0) });
				grid.RowDefinitions.Add (new RowDefinition { Height = GridLength.Star });

				var isNullToBoolConverter = (IValueConverter)FindResource ("IsNullToBoolConverter");

				// Highlighted feature tag
				var featureBackground = new Grid {
					BackgroundColor = (Color)FindResource ("PopularBackgroundColor"),
				};
				// The tag background and the tag label both bind IsVisible to BP_FeatureLabel
				// through the same converter with the "Inverted" parameter.
				featureBackground.SetBinding (VisualElement.IsVisibleProperty,
					new TemplateBinding ("BP_FeatureLabel", converter: isNullToBoolConverter, converterParameter: "Inverted"));
				// No row is set here, so the background stays in the default row 0, behind the tag
				// label.
				grid.Children.Add (featureBackground);

				var featureLabel = new cLabel {
					FontFamily = (string)FindResource ("TitleFontFamily"),
					Padding = new Thickness (0, -2),
					VerticalOptions = LayoutOptions.Center,
					HorizontalOptions = LayoutOptions.Center,
					HorizontalTextAlignment = TextAlignment.Center,
					TextColor = Color.White,
					FontSize = Constants.FontSize.MarketingBalooSmall,
					Margin = new Thickness (2, 4, 2, 3),
				};
				Grid.SetRow (featureLabel, 0);
				featureLabel.SetBinding (Label.TextProperty, new TemplateBinding ("BP_FeatureLabel"));
				featureLabel.SetBinding (VisualElement.IsVisibleProperty,
					new TemplateBinding ("BP_FeatureLabel", converter: isNullToBoolConverter, converterParameter: "Inverted"));
				grid.Children.Add (featureLabel);

				// Title
				var titleBackground = new Grid {
					BackgroundColor = Color.FromRgb (227, 55, 79),
					Opacity = 0.1,
				};
				// The background shares row 1 with the title label and is added first, so it sits
				// underneath as a faint tint at 0.1 opacity.
				Grid.SetRow (titleBackground, 1);
				grid.Children.Add (titleBackground);

				var titleLabel = new cLabel {
					FontFamily = (string)FindResource ("TitleFontFamily"),
					VerticalOptions = LayoutOptions.Center,
					HorizontalOptions = LayoutOptions.Center,
					HorizontalTextAlignment = TextAlignment.Center,
					VerticalTextAlignment = TextAlignment.Center,
					TextColor = Color.Black,
					FontSize = Constants.FontSize.MarketingBalooLarge,
					Margin = new Thickness (6, 0, 6, 0),
				};
				// Only Android and iOS get a padding and line-height adjustment; on any other
				// platform the label keeps the values set above.
				if (Device.RuntimePlatform == Device.Android) {
					titleLabel.Padding = new Thickness (0, 0, 0, -2);
					titleLabel.LineHeight = 0.6;
				} else if (Device.RuntimePlatform == Device.iOS) {
					titleLabel.Padding = new Thickness (0, 16, 0, 0);
					titleLabel.LineHeight = 0.65;
				}
				Grid.SetRow (titleLabel, 1);
				titleLabel.SetBinding (Label.TextProperty, new TemplateBinding ("BP_Title"));
				grid.Children.Add (titleLabel);

				// Price
				var priceLabel = new cLabel {
					FontSize = Constants.FontSize.MarketingNunitoMedium,
					FontFamily = (string)FindResource ("FontFamilyLabelBold"),
					FontAttributes = FontAttributes.Bold,
					Margin = new Thickness (0, 7, 0, 6),
					TextColor = Color.FromRgb (227, 18, 79),
					HorizontalOptions = LayoutOptions.Center,
					VerticalOptions = LayoutOptions.Center,
				};
				// The price goes in row 3 and skips row 2, whose height is zero.
				Grid.SetRow (priceLabel, 3);
				priceLabel.SetBinding (Label.TextProperty, new TemplateBinding ("BP_Price"));
				grid.Children.Add (priceLabel);

				// Tap area over the whole card
				var tapFrame = new Frame {
					BackgroundColor = Color.Transparent,
					HasShadow = false,
					HorizontalOptions = LayoutOptions.FillAndExpand,
					VerticalOptions = LayoutOptions.FillAndExpand,
					Padding = new Thickness (0),
				};
				// The frame spans all four rows and is added after the other children, so it lies
				// on top and catches a tap anywhere on the card, which runs BP_Command.
				Grid.SetRowSpan (tapFrame, 4);
				var tapGesture = new TapGestureRecognizer ();
				tapGesture.SetBinding (TapGestureRecognizer.CommandProperty, new TemplateBinding ("BP_Command"));
				tapFrame.GestureRecognizers.Add (tapGesture);
				grid.Children.Add (tapFrame);

				border.Content = grid;
				return border;
			}

			/// <summary>
			/// The first match wins: parentValues is walked in order, and each entry is checked as
			/// a VisualElement's resources or as a ResourceDictionary.
			/// </summary>
			private object FindResource (string key)
			{
				if (parentValues != null) {
					foreach (var parent in parentValues) {
						if (parent is VisualElement element && element.Resources != null && element.Resources.TryGetValue (key, out var value))
							return value;
						if (parent is ResourceDictionary dictionary && dictionary.TryGetValue (key, out var dictionaryValue))
							return dictionaryValue;
					}
				}

				if (Application.Current != null && Application.Current.Resources.TryGetValue (key, out var appValue))
					return appValue;

				// A missing key throws instead of returning null, so template loading fails at the
				// lookup rather than at the casts in the callers.
				throw new KeyNotFoundException ($"StaticResource not found for key {key}");
			}
		}
	}
}
