/*
 * Builds, in code, the list cell for one withdrawal record: a shaded header with date and
 * location, a three-column summary of reason, type and total, two item lists, and an optional
 * notes block. Labels get their values through bindings to the row's data context, and converters
 * and sizes come from FindResource. FindResource searches the cell's ancestor objects
 * (parentValues) and then the application resources. Each item list gets its own template loader,
 * handed this cell's ancestors prefixed by the new layout objects, so nested lookups see the
 * nearest containers first.
 */
using FenraVel.Resx.Enums;
using FenraVel.Resx.MilkBank;
using FenraVel.Resx.Shared;
using DalbeTro.Common;
using DalbeTro.Common.CustomControls;
using DalbeTro.Common.CustomControls.Base;
using System.Linq;
using System.Runtime.CompilerServices;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace DalbeTro.Pages.MilkBank
{
	public partial class MilkBankWithdrawalHistoryPage : cBasePage
	{

		private sealed partial class WithdrawalRowTemplate
		{
			internal object LoadDataTemplate()
			{
				var cell = new ViewCell();
				// Each cell gets its own name scope, so several cells built from this template can
				// use the same element names without clashing.
				NameScope.SetNameScope(cell, new NameScope());

				var cellLayout = new StackLayout();

				// Header: withdrawal date and storage location
				var headerFrame = new Frame
				{
					HorizontalOptions = LayoutOptions.FillAndExpand,
					VerticalOptions = LayoutOptions.FillAndExpand,
					HasShadow = false,
					Padding = new Thickness(17, 12, 17, 11),
					CornerRadius = 0f
				};
				// SetDynamicResource keeps the colour tracking the resource, so a later change to
				// "ColorTertiaryFill" restyles cells that already exist.
				headerFrame.SetDynamicResource(VisualElement.BackgroundColorProperty, "ColorTertiaryFill");

				// With "Auto,*", the date column is as wide as its text and the location label
				// takes all the remaining width.
				var headerGrid = new Grid
				{
					ColumnSpacing = 17,
					ColumnDefinitions = (ColumnDefinitionCollection)new ColumnDefinitionCollectionTypeConverter().ConvertFromInvariantString("Auto,*")
				};

				var dateLabel = CreateHeaderLabel();
				// If FindResource finds no such key it returns null, and the cast leaves the
				// binding without a converter.
				dateLabel.SetBinding(Label.TextProperty, new Binding("WithdrawnOn", converter: (IValueConverter)FindResource("DateTimeToDateConverter")));
				headerGrid.Children.Add(dateLabel);

				var locationLabel = CreateHeaderLabel();
				Grid.SetColumn(locationLabel, 1);
				locationLabel.SetBinding(Label.TextProperty, new Binding("Location", converter: (IValueConverter)FindResource("InventoryLocationEnumToStringConverter")));
				headerGrid.Children.Add(locationLabel);

				headerFrame.Content = headerGrid;
				cellLayout.Children.Add(headerFrame);

				var content = new StackLayout
				{
					Padding = new Thickness(17, 3, 6, 10)
				};

				// Summary: reason, type and total amount
				var summaryGrid = new Grid
				{
					ColumnSpacing = 0,
					RowDefinitions = (RowDefinitionCollection)new RowDefinitionCollectionTypeConverter().ConvertFromInvariantString("Auto"),
					ColumnDefinitions = (ColumnDefinitionCollection)new ColumnDefinitionCollectionTypeConverter().ConvertFromInvariantString("*,*,*")
				};

				// No column is set, so the reason block sits in column 0; type and total take
				// columns 1 and 2.
				var reasonContent = new LabeledContent();
				reasonContent.SetValue(LabeledContent.HeaderLabelProperty, Locale_MilkBank_Shared.Reason_Label);
				reasonContent.Spacing = (double)(OnPlatform<double>)FindResource("ValueLabeledContentSpacing");
				var reasonLabel = new cLabel();
				reasonLabel.SetBinding(Label.TextProperty, new Binding("Reason", converter: (IValueConverter)FindResource("WithdrawalReasonEnumToStringConverter")));
				reasonLabel.SetDynamicResource(Label.FontFamilyProperty, "FontFamilyValueRegular");
				reasonLabel.FontSize = Constants.FontSize.Large;
				reasonContent.Children.Add(reasonLabel);
				summaryGrid.Children.Add(reasonContent);

				var typeContent = new LabeledContent();
				Grid.SetColumn(typeContent, 1);
				typeContent.SetValue(LabeledContent.HeaderLabelProperty, Locale_MilkBank_WithdrawalHistory.WithdrawalType_Label);
				typeContent.Spacing = (double)(OnPlatform<double>)FindResource("ValueLabeledContentSpacing");
				// Shows the individual type by default; the trigger below replaces the text only
				// while its condition holds.
				var typeLabel = new cLabel
				{
					Text = Locale_MilkBankEnums.Type_Individual
				};
				typeLabel.SetDynamicResource(Label.FontFamilyProperty, "FontFamilyValueRegular");
				typeLabel.FontSize = Constants.FontSize.Large;
				// When the converter's result for the bulk item count equals "True", the setter
				// swaps the text to the bulk type. When the condition stops holding, the text
				// falls back to the individual type.
				var bulkTypeTrigger = new DataTrigger(typeof(cLabel))
				{
					Binding = new Binding("InventoryBulkItems.Count", converter: (IValueConverter)FindResource("NumberZeroToBoolConverter")),
					Value = "True"
				};
				bulkTypeTrigger.Setters.Add(new Setter { Property = Label.TextProperty, Value = Locale_MilkBankEnums.Type_Bulk });
				typeLabel.Triggers.Add(bulkTypeTrigger);
				typeContent.Children.Add(typeLabel);
				summaryGrid.Children.Add(typeContent);

				var totalContent = new LabeledContent();
				Grid.SetColumn(totalContent, 2);
				totalContent.SetValue(LabeledContent.HeaderLabelProperty, Locale_MilkBank_Shared.TotalAmount_ShortLabel);
				totalContent.Spacing = (double)(OnPlatform<double>)FindResource("ValueLabeledContentSpacing");
				var totalLabel = new cLabel();
				totalLabel.SetBinding(Label.TextProperty, new Binding("TotalAmount", converter: (IValueConverter)FindResource("LiquidAmountToFormattedStringConverter")));
				totalLabel.SetDynamicResource(Label.FontFamilyProperty, "FontFamilyValueRegular");
				totalLabel.FontSize = Constants.FontSize.Large;
				totalLabel.FontAttributes = FontAttributes.Bold;
				totalContent.Children.Add(totalLabel);
				summaryGrid.Children.Add(totalContent);

				content.Children.Add(summaryGrid);

				// Individual items
				var individualItems = new StackLayout();
				// The StackLayout repeats the item template once per entry in the bound
				// collection. Its visibility comes from that collection's count through the same
				// converter used by the type trigger.
				individualItems.SetBinding(BindableLayout.ItemsSourceProperty, new Binding("InventoryIndividualItems"));
				individualItems.SetBinding(VisualElement.IsVisibleProperty, new Binding("InventoryIndividualItems.Count", converter: (IValueConverter)FindResource("NumberZeroToBoolConverter")));
				var individualTemplate = new DataTemplate();
				// The child loader receives this template, the list, the content stack, the cell
				// layout and the cell, followed by this loader's own ancestors. Its resource
				// lookups therefore try the innermost elements first.
				var individualLoader = new WholeItemTemplate
				{
					parentValues = WithParents(individualTemplate, individualItems, content, cellLayout, cell),
					root = root
				};
				((IDataTemplate)individualTemplate).LoadTemplate = individualLoader.LoadDataTemplate;
				// The template is assigned after LoadTemplate is set, so every item the layout
				// creates goes through the loader.
				BindableLayout.SetItemTemplate(individualItems, individualTemplate);
				content.Children.Add(individualItems);

				// Bulk items
				var bulkItems = new StackLayout();
				bulkItems.SetBinding(BindableLayout.ItemsSourceProperty, new Binding("InventoryBulkItems"));
				bulkItems.SetBinding(VisualElement.IsVisibleProperty, new Binding("InventoryBulkItems.Count", converter: (IValueConverter)FindResource("NumberZeroToBoolConverter")));
				var bulkTemplate = new DataTemplate();
				var bulkLoader = new BulkItemTemplate
				{
					parentValues = WithParents(bulkTemplate, bulkItems, content, cellLayout, cell),
					root = root
				};
				((IDataTemplate)bulkTemplate).LoadTemplate = bulkLoader.LoadDataTemplate;
				BindableLayout.SetItemTemplate(bulkItems, bulkTemplate);
				content.Children.Add(bulkItems);

				// Notes, shown only when requested and present
				var notesContent = new LabeledContent
				{
					IsVisible = false
				};
				notesContent.SetValue(LabeledContent.HeaderLabelProperty, Locale_Shared.NotesCommentsLabel);
				notesContent.Spacing = (double)(OnPlatform<double>)FindResource("ValueLabeledContentSpacing");
				notesContent.Margin = new Thickness(0, 14, 0, 0);
				// A MultiTrigger fires only when all of its conditions match. Notes therefore
				// appear only if the page's ShowNotesCheckbox is checked and the converter reports
				// "True" for Notes. Otherwise the block stays at its initial IsVisible false.
				var notesTrigger = new MultiTrigger(typeof(LabeledContent));
				notesTrigger.Conditions.Add(new BindingCondition
				{
					Binding = new Binding("IsChecked", source: root.ShowNotesCheckbox),
					Value = "True"
				});
				notesTrigger.Conditions.Add(new BindingCondition
				{
					Binding = new Binding("Notes", converter: (IValueConverter)FindResource("StringEmptyToBoolConverter")),
					Value = "True"
				});
				notesTrigger.Setters.Add(new Setter { Property = VisualElement.IsVisibleProperty, Value = true });
				notesContent.Triggers.Add(notesTrigger);

				var notesLabel = new cLabel();
				notesLabel.SetBinding(Label.TextProperty, new Binding("Notes"));
				notesLabel.SetDynamicResource(Label.FontFamilyProperty, "FontFamilyValueRegular");
				notesLabel.FontSize = Constants.FontSize.Medium;
				notesContent.Children.Add(notesLabel);
				content.Children.Add(notesContent);

				cellLayout.Children.Add(content);
				// The whole stack, header frame first and then the padded content, becomes the
				// cell's single view.
				cell.View = cellLayout;
				return cell;
			}

			/// <summary>
			/// Shared by the date and location labels so both header columns use the same bold,
			/// large, centred style and dynamic colour and font.
			/// </summary>
			private static cLabel CreateHeaderLabel()
			{
				var label = new cLabel
				{
					VerticalOptions = LayoutOptions.Center,
					HorizontalOptions = LayoutOptions.Fill,
					HorizontalTextAlignment = TextAlignment.Start,
					FontAttributes = FontAttributes.Bold,
					FontSize = Constants.FontSize.Large
				};
				label.SetDynamicResource(Label.TextColorProperty, "ColorTertiaryLabel");
				label.SetDynamicResource(Label.FontFamilyProperty, "FontFamilyLabelBold");
				return label;
			}

			private object[] WithParents(params object[] values)
			{
				// The given values come first and the inherited parentValues after them. This
				// keeps the list ordered from innermost to outermost, which FindResource relies
				// on.
				return values.Concat(parentValues).ToArray();
			}

			private object FindResource(string key)
			{
				// Entries are checked in order, and only VisualElements with a resource dictionary
				// take part. DataTemplates and other non-visual entries in the list are skipped.
				// The first dictionary holding the key wins, so a nearer element overrides the
				// same key defined further out.
				foreach (var parent in parentValues)
				{
					if (parent is VisualElement element && element.Resources != null && element.Resources.TryGetValue(key, out var value))
						return value;
				}

				// The application-wide resources are the last place searched. A key found nowhere
				// yields null rather than an exception.
				if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out var appValue))
					return appValue;

				return null;
			}
		}
	}
}
