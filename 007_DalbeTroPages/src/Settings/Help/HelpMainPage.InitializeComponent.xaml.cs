/*
 * Builds the help page in code: a scrolling stack with a decorated headline, three tappable tiles,
 * and a contact section with a tappable e-mail block and an outro. Every tap binds a command by
 * name with this page as its source, so those commands must be properties of the page itself. Most
 * styling comes from dynamic resources, and platform-specific margins go through
 * PlatformThickness.
 */
using System.Runtime.CompilerServices;
using FenraVel.Resx.Settings.Help;
using DalbeTro.Common.CustomControls;
using DalbeTro.Common.CustomControls.Base;
using DalbeTro.Common.CustomControls.FontAwesome;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DalbeTro.Pages.Settings.Help
{
    public partial class HelpMainPage : cBasePage {
		/// <summary>
		/// Builds the page in code; dynamic resources let theme changes restyle it without
		/// rebuilding.
		/// </summary>
		private void InitializeComponent() {
			SetDynamicResource(BackgroundColorProperty, "PageBackgroundColor");
			Title = Locale_HelpMain.Page_Title;
			Padding = new Thickness(0);

			var iconStyle = new Style(typeof(FontAwesomeIconLabel));
			iconStyle.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = 40d });
			Resources.Add(iconStyle);

			var scrollView = new ScrollView();
			scrollView.Padding = (Thickness)Application.Current.Resources["BottomSafeAreaInsets"];

			var mainStack = new StackLayout {
				Spacing = 18d,
				Margin = new Thickness(17, 0, 17, 48)
			};

			var headerGrid = new Grid {
				ColumnSpacing = 20d,
				HorizontalOptions = LayoutOptions.Center,
				Margin = PlatformThickness(new Thickness(0, 23, 0, 0), new Thickness(0, 21, 0, 0))
			};
			headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
			headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
			headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

			var headerMarkLeft = new cLabel {
				Text = "",
				VerticalOptions = LayoutOptions.Center,
				VerticalTextAlignment = TextAlignment.Center
			};
			headerGrid.Children.Add(headerMarkLeft);

			var headline = new cHtmlLabel {
				Text = Locale_HelpMain.Headline_Html,
				FontAttributes = FontAttributes.Bold,
				HorizontalOptions = LayoutOptions.Center,
				HorizontalTextAlignment = TextAlignment.Center
			};
			Grid.SetColumn(headline, 1);
			headline.SetDynamicResource(Label.FontSizeProperty, "FontSizeExtraExtraLarge");
			headline.SetDynamicResource(Label.FontFamilyProperty, "FontFamilyLabelBold");
			headline.SetDynamicResource(Label.TextColorProperty, "ColorValueText");
			headerGrid.Children.Add(headline);

			var headerMarkRight = new cLabel {
				VerticalOptions = LayoutOptions.Center,
				VerticalTextAlignment = TextAlignment.Center,
				Text = "",
				RotationY = 180d
			};
			Grid.SetColumn(headerMarkRight, 2);
			headerGrid.Children.Add(headerMarkRight);

			mainStack.Children.Add(headerGrid);

			var subHeadline = new cHtmlLabel {
				Text = Locale_HelpMain.SubHeadline_Html,
				HorizontalOptions = LayoutOptions.Center,
				HorizontalTextAlignment = TextAlignment.Center,
				Margin = PlatformThickness(new Thickness(0, 0, 0, 2), new Thickness(0, -3, 0, 2))
			};
			subHeadline.SetDynamicResource(Label.FontSizeProperty, "FontSizeLarge");
			subHeadline.SetDynamicResource(Label.FontFamilyProperty, "FontFamilyLabelRegular");
			subHeadline.SetDynamicResource(Label.TextColorProperty, "ColorValueText");
			mainStack.Children.Add(subHeadline);

			mainStack.Children.Add(CreateTile(Locale_HelpMain.FAQ_Button_Label, Locale_HelpMain.Intro_FAQ_Html, "", "DisplayFaqButtonLabel"));
			mainStack.Children.Add(CreateTile(Locale_HelpMain.Videos_Button_Label, Locale_HelpMain.Intro_Video_Html, "", "DisplayVideoPageCommand"));
			mainStack.Children.Add(CreateTile(Locale_HelpMain.ContactUs_ButtonLabel, Locale_HelpMain.ContactUs_Intro_Html, "", "ContactUsCommand"));

			var contactStack = new StackLayout();

			var emailStack = new StackLayout {
				Margin = new Thickness(0, -1, 0, 6)
			};
			var emailTap = new TapGestureRecognizer();
			emailTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("TapEmailAddressCommand", source: this));
			emailStack.GestureRecognizers.Add(emailTap);

			var orTapLabel = new cLabel {
				Text = "OR TAP",
				HorizontalOptions = LayoutOptions.Center,
				InputTransparent = true
			};
			orTapLabel.SetDynamicResource(Label.FontFamilyProperty, "FontFamilyLabelMedium");
			orTapLabel.SetDynamicResource(Label.FontSizeProperty, "FontSizeMedium");
			emailStack.Children.Add(orTapLabel);

			var emailLabel = new cLabel {
				Text = "care@helpdesk.example",
				TextDecorations = TextDecorations.Underline,
				TextColor = Color.DodgerBlue,
				HorizontalOptions = LayoutOptions.Center,
				InputTransparent = true
			};
			emailLabel.SetDynamicResource(Label.FontFamilyProperty, "FontFamilyLabelMedium");
			emailLabel.SetDynamicResource(Label.FontSizeProperty, "FontSizeMedium");
			emailStack.Children.Add(emailLabel);

			contactStack.Children.Add(emailStack);

			var outroGrid = new Grid {
				ColumnSpacing = 20d,
				HorizontalOptions = LayoutOptions.Center
			};
			outroGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
			outroGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
			outroGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

			var outroMarkLeft = new cLabel {
				Text = "",
				VerticalOptions = LayoutOptions.Center
			};
			outroGrid.Children.Add(outroMarkLeft);

			var outro = new cHtmlLabel {
				Margin = new Thickness(0, 22),
				Text = Locale_HelpMain.ContactUs_Outro_Html,
				HorizontalTextAlignment = TextAlignment.Center
			};
			outro.SetDynamicResource(Label.TextColorProperty, "ColorValueText");
			outro.SetDynamicResource(Label.FontFamilyProperty, "FontFamilyLabelMedium");
			outro.SetDynamicResource(Label.FontSizeProperty, "FontSizeMedium");
			Grid.SetColumn(outro, 1);
			outroGrid.Children.Add(outro);

			var outroMarkRight = new cLabel {
				VerticalOptions = LayoutOptions.Center,
				VerticalTextAlignment = TextAlignment.Center,
				Text = "",
				RotationY = 180d
			};
			Grid.SetColumn(outroMarkRight, 2);
			outroGrid.Children.Add(outroMarkRight);

			contactStack.Children.Add(outroGrid);
			mainStack.Children.Add(contactStack);

			scrollView.Content = mainStack;
			Content = scrollView;
		}

		/// <summary>
		/// Returns a tile frame whose whole surface runs the page command named by commandPath.
		/// </summary>
		private Frame CreateTile(string title, string introHtml, string icon, string commandPath) {
			var frame = new Frame {
				Padding = new Thickness(16, 15, 16, 17),
				HasShadow = false,
				CornerRadius = 8f
			};
			// BackgroundColorProperty here is VisualElement's, so this styles the frame rather
			// than the page.
			frame.SetDynamicResource(BackgroundColorProperty, "ColorTileBackground");

			// Each tile's command is resolved by name against this page at bind time; a misspelled
			// or missing property leaves the tile silently untappable rather than failing.
			var tap = new TapGestureRecognizer();
			tap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding(commandPath, source: this));
			frame.GestureRecognizers.Add(tap);

			// The grid is input-transparent so taps on its labels fall through to the frame's
			// gesture recognizer.
			var grid = new Grid {
				RowSpacing = 0d,
				ColumnSpacing = 10d,
				InputTransparent = true
			};
			// Two Auto rows hold the title and the intro; the Star column takes the text and the
			// Auto column takes the icon.
			grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
			grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
			grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
			grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

			var titleLabel = new cLabel {
				Text = title,
				FontAttributes = FontAttributes.Bold,
				CharacterSpacing = 0.35
			};
			titleLabel.SetDynamicResource(Label.TextColorProperty, "ColorSecondaryStroke");
			titleLabel.SetDynamicResource(Label.FontSizeProperty, "FontSizeExtraLarge");
			titleLabel.SetDynamicResource(Label.FontFamilyProperty, "FontFamilyLabelBold");
			grid.Children.Add(titleLabel);

			// Row 1 puts the intro under the title, which stays in row 0, column 0 by default.
			var introLabel = new cHtmlLabel {
				Margin = new Thickness(0, 9, 0, 0),
				Text = introHtml
			};
			Grid.SetRow(introLabel, 1);
			introLabel.SetDynamicResource(Label.FontSizeProperty, "FontSizeMedium");
			introLabel.SetDynamicResource(Label.TextColorProperty, "ColorValueText");
			grid.Children.Add(introLabel);

			// The icon also takes the page's keyless FontAwesomeIconLabel style, which sets its
			// size to 40.
			var iconLabel = new FontAwesomeIconLabel {
				Text = icon,
				VerticalOptions = LayoutOptions.Center,
				HorizontalOptions = LayoutOptions.Center
			};
			// The font family is set explicitly, since the page-level icon style only supplies the
			// size.
			iconLabel.FontAwesomeFontFamily = FontAwesomeFontFamilyEnum.Solid;
			Grid.SetColumn(iconLabel, 1);
			// The icon spans both rows and sits in the Auto column, so the title and intro share
			// the Star column and wrap beside it.
			Grid.SetRowSpan(iconLabel, 2);
			iconLabel.SetDynamicResource(Label.TextColorProperty, "ColorSecondaryStroke");
			grid.Children.Add(iconLabel);

			frame.Content = grid;
			return frame;
		}

		/// <summary>
		/// Compares against the RuntimePlatform strings, so only an exact Android or iOS match gets
		/// its value.
		/// </summary>
		private static Thickness PlatformThickness(Thickness android, Thickness ios) {
			switch (Device.RuntimePlatform) {
				case Device.Android:
					return android;
				case Device.iOS:
					return ios;
				// Platforms other than Android and iOS get a zero thickness.
				default:
					return default(Thickness);
			}
		}
    }
}
