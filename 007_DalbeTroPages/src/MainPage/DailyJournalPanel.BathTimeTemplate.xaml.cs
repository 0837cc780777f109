/*
 * Builds in code the journal entry view for one bath-time activity, using templates, styles,
 * converters and paddings looked up by key in the panel's resources first and the application's
 * resources second. The outer item view binds to the whole list item, and an inner grid rebinds to
 * its Activity, so every label inside resolves its paths against that activity. Details (time,
 * bath type and method, products, notes) stack vertically, and the mood label shares the same grid
 * cell.
 */
using FenraVel.Common.Services;
using FenraVel.Resx.BabyCare.BathTime;
using DalbeTro.Common.CustomControls;
using DalbeTro.Common.CustomControls.Base;
using DalbeTro.Pages.MainPage.Parts;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DalbeTro.Pages.MainPage
{
	public partial class DailyJournalPanel : Grid
	{
		/// <summary>
		/// Returns null when neither dictionary has the key, so each caller's cast must tolerate
		/// null; unboxing null into Thickness throws.
		/// </summary>
		private object GetTemplateResource(string key)
		{
			object value;
			if (Resources != null && Resources.TryGetValue(key, out value))
				return value;
			if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
				return value;
			return null;
		}

		/// <summary>
		/// Visibility of each optional part is driven by a converter over the same property the
		/// part displays, so empty fields collapse rather than leaving blank rows.
		/// </summary>
		private View CreateBathTimeJournalItem()
		{
			var journalItem = new JournalItemView();
			journalItem.ControlTemplate = (ControlTemplate)GetTemplateResource("JournalItemTemplate");
			journalItem.BP_IconSource = (ImageSource)new ImageResourceExtension { Source = GlobalConstants.IconPaths.BabyCare.BathTime }.ProvideValue(null);
			// Binding to "." hands the item view its own binding context, the whole journal entry,
			// rather than one property of it.
			journalItem.SetBinding(JournalItemView.BP_ActivityProperty, new Binding("."));

			var activityGrid = new Grid();
			// Once this grid becomes the item's content, it inherits the entry as context, and
			// this binding narrows that context to Activity. All bindings below are relative to
			// Activity.
			activityGrid.SetBinding(BindableObject.BindingContextProperty, new Binding("Activity"));

			var detailsPanel = new StackLayout
			{
				Padding = (Thickness)GetTemplateResource("DetailsPanelPadding"),
				Spacing = 0d
			};

			var timeLabel = new cLabel();
			timeLabel.SetBinding(Label.TextProperty, new Binding("OccurredDate", converter: (IValueConverter)GetTemplateResource("DateTimeToTimeConverter")));
			timeLabel.Style = (Style)GetTemplateResource("TimeLabelStyle");
			detailsPanel.Children.Add(timeLabel);

			var bathPanel = new StackLayout
			{
				Margin = new Thickness(0d, 3d, 0d, 0d),
				Orientation = StackOrientation.Horizontal,
				Spacing = 0d
			};

			var bathTypeLabel = new cLabel();
			bathTypeLabel.SetBinding(Label.TextProperty, new Binding("BathType", converter: (IValueConverter)GetTemplateResource("BathTimeTypeEnumToStringConverter")));
			bathTypeLabel.Style = (Style)GetTemplateResource("ValueLabelStyle");
			bathPanel.Children.Add(bathTypeLabel);

			var separatorLabel = new cLabel { Text = " - " };
			separatorLabel.Style = (Style)GetTemplateResource("SubValueLabelStyle");
			// Uses the same binding and converter as the method label, so the separator shows
			// exactly when a method is shown.
			separatorLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("BathMethod", converter: (IValueConverter)GetTemplateResource("EnumDefinedToBoolConverter")));
			bathPanel.Children.Add(separatorLabel);

			var bathMethodLabel = new cLabel();
			bathMethodLabel.SetBinding(Label.TextProperty, new Binding("BathMethod", converter: (IValueConverter)GetTemplateResource("BathTimeMethodEnumToStringConverter"), converterParameter: "Empty"));
			bathMethodLabel.Style = (Style)GetTemplateResource("SubValueLabelStyle");
			bathMethodLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("BathMethod", converter: (IValueConverter)GetTemplateResource("EnumDefinedToBoolConverter")));
			bathPanel.Children.Add(bathMethodLabel);

			detailsPanel.Children.Add(bathPanel);

			var productsHeaderLabel = new FieldHeaderLabel { Text = Locale_BathTime.BabyProductsUsed_Label };
			productsHeaderLabel.Margin = (Thickness)GetTemplateResource("FieldHeaderLabelMarginMediumFontValueSize");
			// The header and the product list share this Count binding, so both appear or hide
			// together.
			productsHeaderLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("ProductUsages.Count", converter: (IValueConverter)GetTemplateResource("NumberZeroToBoolConverter")));
			detailsPanel.Children.Add(productsHeaderLabel);

			var productsLabel = new cLabel { Margin = new Thickness(0d, 0d, 0d, 1d) };
			productsLabel.SetBinding(Label.TextProperty, new Binding("ProductUsages", converter: (IValueConverter)GetTemplateResource("ListToCommaSeperatedStringConverter")));
			productsLabel.Style = (Style)GetTemplateResource("SmallerValueLabelStyle");
			productsLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("ProductUsages.Count", converter: (IValueConverter)GetTemplateResource("NumberZeroToBoolConverter")));
			detailsPanel.Children.Add(productsLabel);

			// No visibility binding is set here, so any hiding comes only from the style.
			var notesHeaderLabel = new FieldHeaderLabel();
			notesHeaderLabel.Style = (Style)GetTemplateResource("NotesFieldHeaderLabelStyle");
			detailsPanel.Children.Add(notesHeaderLabel);

			var commentLabel = new cLabel();
			commentLabel.SetBinding(Label.TextProperty, new Binding("Comment"));
			commentLabel.Style = (Style)GetTemplateResource("CommentLabelStyle");
			commentLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("Comment", converter: (IValueConverter)GetTemplateResource("StringEmptyToBoolConverter")));
			detailsPanel.Children.Add(commentLabel);

			activityGrid.Children.Add(detailsPanel);

			var moodLabel = new cLabel();
			moodLabel.SetBinding(Label.TextProperty, new Binding("BabyMood", converter: (IValueConverter)GetTemplateResource("BabyMoodEnumToIconStringConverter")));
			moodLabel.Style = (Style)GetTemplateResource("BabyMoodAndCryingIntensityLabelStyle");
			moodLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("BabyMood", converter: (IValueConverter)GetTemplateResource("EnumDefinedToBoolConverter")));
			// Added without a row or column, so the grid places it in the same cell as the details
			// panel and the two overlap; its position comes from its style.
			activityGrid.Children.Add(moodLabel);

			journalItem.Content = activityGrid;
			return journalItem;
		}
	}
}
