/*
 * Builds the visual tree for one product card and returns its root. A rounded SfBorder wraps a
 * two-row, two-column grid. The price sits in the lower-left cell. A faint tinted panel with the
 * title fills the right column. A transparent frame laid over every cell carries the tap gesture.
 * The price, title and command come from TemplateBindings to BP_Price, BP_Title and BP_Command, so
 * they resolve against whatever templated parent hosts the returned tree.
 */
using Xamarin.Forms;

namespace DalbeTro.Pages.Settings.AppStore {
	public partial class ProductUpgradePageTest : global::DalbeTro.Common.CustomControls.Base.cBasePage {
		
		private sealed partial class pg {
			/// <summary>
			/// Creates every element anew on each call and keeps no fields, so each templated
			/// parent gets its own independent card tree.
			/// </summary>
			internal object LoadDataTemplate() {
				var border = new global::Syncfusion.XForms.Border.SfBorder();
				var grid = new global::Xamarin.Forms.Grid();
				var firstRow = new global::Xamarin.Forms.RowDefinition();
				var secondRow = new global::Xamarin.Forms.RowDefinition();
				var firstColumn = new global::Xamarin.Forms.ColumnDefinition();
				var secondColumn = new global::Xamarin.Forms.ColumnDefinition();
				var priceLabel = new global::DalbeTro.Common.CustomControls.Base.cLabel();
				var titleBackground = new global::Xamarin.Forms.Grid();
				var titleLabel = new global::DalbeTro.Common.CustomControls.Base.cLabel();
				var tapFrame = new global::Xamarin.Forms.Frame();
				var tapGesture = new global::Xamarin.Forms.TapGestureRecognizer();

				// The fixed 250 width is the total that the two star columns below divide. A zero
				// border width leaves only the background and rounded corners to outline the card.
				border.SetValue(global::Xamarin.Forms.VisualElement.WidthRequestProperty, 250.0);
				border.SetValue(global::Syncfusion.XForms.Border.SfBorder.BorderWidthProperty, 0.0);
				border.SetValue(global::Syncfusion.XForms.Border.SfBorder.BackgroundColorProperty, global::Xamarin.Forms.Color.WhiteSmoke);
				border.SetValue(global::Xamarin.Forms.View.VerticalOptionsProperty, global::Xamarin.Forms.LayoutOptions.Center);
				border.SetValue(global::Xamarin.Forms.View.HorizontalOptionsProperty, global::Xamarin.Forms.LayoutOptions.CenterAndExpand);
				border.SetValue(global::Xamarin.Forms.Layout.PaddingProperty, new global::Xamarin.Forms.Thickness(0.0));
				// A uniform Thickness of 8 gives all four corners the same radius.
				border.SetValue(global::Syncfusion.XForms.Border.SfBorder.CornerRadiusProperty, new global::Xamarin.Forms.Thickness(8));
				// With zero row spacing, the price row and the row above it touch, so the
				// right-hand panel spanning both rows shows no seam.
				grid.SetValue(global::Xamarin.Forms.Grid.RowSpacingProperty, 0.0);
				// Both rows are Auto, so their heights follow content. The top row holds no
				// single-row child, so only the children spanning both rows size it.
				firstRow.SetValue(global::Xamarin.Forms.RowDefinition.HeightProperty, new global::Xamarin.Forms.GridLengthTypeConverter().ConvertFromInvariantString("Auto"));
				grid.RowDefinitions.Add(firstRow);
				secondRow.SetValue(global::Xamarin.Forms.RowDefinition.HeightProperty, new global::Xamarin.Forms.GridLengthTypeConverter().ConvertFromInvariantString("Auto"));
				grid.RowDefinitions.Add(secondRow);
				// Two equal star widths split the card's width evenly, so each column gets roughly
				// half of 250 before any column spacing.
				firstColumn.SetValue(global::Xamarin.Forms.ColumnDefinition.WidthProperty, new global::Xamarin.Forms.GridLengthTypeConverter().ConvertFromInvariantString("*"));
				grid.ColumnDefinitions.Add(firstColumn);
				secondColumn.SetValue(global::Xamarin.Forms.ColumnDefinition.WidthProperty, new global::Xamarin.Forms.GridLengthTypeConverter().ConvertFromInvariantString("*"));
				grid.ColumnDefinitions.Add(secondColumn);

				// Row 1 with the default column 0 places the price in the lower-left cell.
				priceLabel.SetValue(global::Xamarin.Forms.Grid.RowProperty, 1);
				priceLabel.SetBinding(global::Xamarin.Forms.Label.TextProperty, new global::Xamarin.Forms.TemplateBinding("BP_Price"));
				priceLabel.SetValue(global::Xamarin.Forms.Label.FontSizeProperty, global::DalbeTro.Common.Constants.FontSize.MarketingNunitoMedium);
				priceLabel.SetDynamicResource(global::Xamarin.Forms.Label.FontFamilyProperty, "FontFamilyLabelBold");
				priceLabel.SetValue(global::Xamarin.Forms.Label.FontAttributesProperty, new global::Xamarin.Forms.FontAttributesConverter().ConvertFromInvariantString("Bold"));
				// The 20 top and bottom margins set the price row's height around the text. NoWrap
				// keeps the price on a single line inside its half-width column.
				priceLabel.SetValue(global::Xamarin.Forms.View.MarginProperty, new global::Xamarin.Forms.Thickness(0.0, 20.0, 0.0, 20.0));
				priceLabel.SetValue(global::Xamarin.Forms.Label.LineBreakModeProperty, global::Xamarin.Forms.LineBreakMode.NoWrap);
				priceLabel.SetValue(global::Xamarin.Forms.Label.TextColorProperty, new global::Xamarin.Forms.Color(0.8901960849761963, 0.07058823853731155, 0.30980393290519714, 1.0));
				priceLabel.SetValue(global::Xamarin.Forms.View.HorizontalOptionsProperty, global::Xamarin.Forms.LayoutOptions.Center);
				priceLabel.SetValue(global::Xamarin.Forms.View.VerticalOptionsProperty, global::Xamarin.Forms.LayoutOptions.Center);
				grid.Children.Add(priceLabel);

				// Added before the title, so the title draws on top of this panel.
				titleBackground.SetValue(global::Xamarin.Forms.Grid.RowSpanProperty, 2);
				titleBackground.SetValue(global::Xamarin.Forms.Grid.ColumnProperty, 1);
				titleBackground.SetValue(global::Xamarin.Forms.VisualElement.BackgroundColorProperty, new global::Xamarin.Forms.Color(0.8901960849761963, 0.21568627655506134, 0.30980393290519714, 1.0));
				// Opacity 0.1 applies to the whole panel, so its colour shows only faintly behind
				// the title.
				titleBackground.SetValue(global::Xamarin.Forms.VisualElement.OpacityProperty, 0.1);
				grid.Children.Add(titleBackground);

				titleLabel.SetValue(global::Xamarin.Forms.Grid.RowSpanProperty, 2);
				titleLabel.SetValue(global::Xamarin.Forms.Grid.ColumnProperty, 1);
				titleLabel.SetBinding(global::Xamarin.Forms.Label.TextProperty, new global::Xamarin.Forms.TemplateBinding("BP_Title"));
				titleLabel.SetDynamicResource(global::Xamarin.Forms.Label.FontFamilyProperty, "TitleFontFamily");
				// Only Android and iOS get padding and line-height adjustments. Any other platform
				// keeps the label defaults.
				switch (global::Xamarin.Forms.Device.RuntimePlatform) {
					case global::Xamarin.Forms.Device.Android:
						// This two-value Thickness means 0 horizontally and -2 on top and bottom,
						// which pulls the text slightly outward vertically alongside the reduced
						// line height.
						titleLabel.Padding = new global::Xamarin.Forms.Thickness(0.0, -2.0);
						titleLabel.LineHeight = 0.6;
						break;
					case global::Xamarin.Forms.Device.iOS:
						titleLabel.Padding = new global::Xamarin.Forms.Thickness(0.0, 16.0, 0.0, 0.0);
						titleLabel.LineHeight = 0.65;
						break;
				}
				titleLabel.SetValue(global::Xamarin.Forms.View.VerticalOptionsProperty, global::Xamarin.Forms.LayoutOptions.Center);
				titleLabel.SetValue(global::Xamarin.Forms.View.HorizontalOptionsProperty, global::Xamarin.Forms.LayoutOptions.Center);
				// Text alignment centres each wrapped line within the label, while the layout
				// options centre the label itself within the column.
				titleLabel.SetValue(global::Xamarin.Forms.Label.HorizontalTextAlignmentProperty, new global::Xamarin.Forms.TextAlignmentConverter().ConvertFromInvariantString("Center"));
				titleLabel.SetValue(global::Xamarin.Forms.Label.TextColorProperty, global::Xamarin.Forms.Color.Black);
				titleLabel.SetValue(global::Xamarin.Forms.Label.FontSizeProperty, global::DalbeTro.Common.Constants.FontSize.MarketingBalooLarge);
				titleLabel.SetValue(global::Xamarin.Forms.View.MarginProperty, new global::Xamarin.Forms.Thickness(10));
				grid.Children.Add(titleLabel);

				// Spanning both rows and both columns, and added last, the frame lies above all
				// other children. This lets it receive taps anywhere on the card.
				tapFrame.SetValue(global::Xamarin.Forms.Grid.RowSpanProperty, 2);
				tapFrame.SetValue(global::Xamarin.Forms.Grid.ColumnSpanProperty, 2);
				// Transparent with no shadow and zero padding, so the frame stays invisible and
				// does not shift the content beneath it.
				tapFrame.SetValue(global::Xamarin.Forms.VisualElement.BackgroundColorProperty, global::Xamarin.Forms.Color.Transparent);
				tapFrame.SetValue(global::Xamarin.Forms.Frame.HasShadowProperty, false);
				tapFrame.SetValue(global::Xamarin.Forms.View.HorizontalOptionsProperty, global::Xamarin.Forms.LayoutOptions.FillAndExpand);
				tapFrame.SetValue(global::Xamarin.Forms.View.VerticalOptionsProperty, global::Xamarin.Forms.LayoutOptions.FillAndExpand);
				tapFrame.SetValue(global::Xamarin.Forms.Layout.PaddingProperty, new global::Xamarin.Forms.Thickness(0.0));
				// A tap anywhere on the frame runs whatever command the templated parent exposes
				// as BP_Command.
				tapGesture.SetBinding(global::Xamarin.Forms.TapGestureRecognizer.CommandProperty, new global::Xamarin.Forms.TemplateBinding("BP_Command"));
				tapFrame.GestureRecognizers.Add(tapGesture);
				grid.Children.Add(tapFrame);
				// The grid becomes the border's content, and the border is returned as the root of
				// the card.
				border.SetValue(global::Xamarin.Forms.ContentView.ContentProperty, grid);
				return border;
			}
		}
		
	}
}
