/*
 * Builds the data template that renders an illness entry in the main-page journal panel. Each time
 * the template is used it creates a JournalItemView with the illness icon and shared control
 * template, and fills it with a grid of labels bound to the entry's Activity object: time,
 * temperature, conditions, medication, notes and baby mood. Each optional field has a header and a
 * value, and both are shown or hidden by converter bindings on the same property. ConvertedBinding
 * and the style and template lookups all go through FindStaticResource, which checks the panel's
 * resources before the application's.
 */
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using DalbeTro.Pages.MainPage.Parts;
using DalbeTro.Common.CustomControls.Base;
using DalbeTro.Common.CustomControls;
using FenraVel.Common.Services;
using FenraVel.Resx.Main;
using FenraVel.Resx.Health.Illness;
using FenraVel.Resx.Health.Supplement;
using Syncfusion.XForms.Border;
using FenraVel.Resx.Shared;

namespace DalbeTro.Pages.MainPage
{
	/// <summary>
	/// Created for displaying the last journal item on the main page of the app.
	/// </summary>
	public partial class DailyJournalPanel : Grid
	{
		/// <summary>
		/// Template that shows an illness entry of the journal.
		/// </summary>
		private DataTemplate CreateIllnessJournalItemTemplate ()
		{
			// The factory lambda runs once for each rendered item, so every item gets its own
			// controls, and resource lookups happen at that point rather than when the template is
			// created.
			return new DataTemplate (() =>
			{
				var itemView = new JournalItemView ();
				itemView.ControlTemplate = (ControlTemplate)FindStaticResource ("JournalItemTemplate");
				itemView.BP_IconSource = (ImageSource)((IMarkupExtension)new ImageResourceExtension { Source = GlobalConstants.IconPaths.Health.Illness }).ProvideValue (null);
				// "." binds BP_Activity to the whole list item, while the content grid below
				// rebinds to its Activity property, so every path after this is relative to
				// Activity.
				itemView.SetBinding (JournalItemView.BP_ActivityProperty, ".");

				var contentGrid = new Grid ();
				contentGrid.SetBinding (BindableObject.BindingContextProperty, "Activity");

				var fieldsLayout = new StackLayout { Spacing = 0d };

				var timeLabel = new cLabel ();
				timeLabel.SetBinding (Label.TextProperty, ConvertedBinding ("OccurredDate", "DateTimeToTimeConverter"));
				timeLabel.Margin = new Thickness (0d, -2d, 0d, 0d);
				timeLabel.Style = (Style)FindStaticResource ("TimeLabelStyle");
				fieldsLayout.Children.Add (timeLabel);

				var temperatureHeader = new FieldHeaderLabel ();
				temperatureHeader.Text = Locale_Illness.Temperature_Label;
				temperatureHeader.Margin = new Thickness (0d, 9d, 0d, -1d);
				// The header and value label share the same visibility binding, so they appear or
				// disappear as a pair; the same pattern repeats for conditions and medication.
				temperatureHeader.SetBinding (VisualElement.IsVisibleProperty, ConvertedBinding ("Temperature", "NumberZeroToBoolConverter"));
				fieldsLayout.Children.Add (temperatureHeader);

				var temperatureLabel = new cLabel ();
				temperatureLabel.SetBinding (Label.TextProperty, "FormattedTemperature");
				temperatureLabel.SetBinding (VisualElement.IsVisibleProperty, ConvertedBinding ("Temperature", "NumberZeroToBoolConverter"));
				fieldsLayout.Children.Add (temperatureLabel);

				var conditionsHeader = new FieldHeaderLabel ();
				conditionsHeader.Text = Locale_Illness.Conditions_Label;
				conditionsHeader.Margin = new Thickness (0d, 9d, 0d, -1d);
				// Visibility follows Conditions.Count rather than the list itself, so the
				// converter receives a number.
				conditionsHeader.SetBinding (VisualElement.IsVisibleProperty, ConvertedBinding ("Conditions.Count", "NumberZeroToBoolConverter"));
				fieldsLayout.Children.Add (conditionsHeader);

				var conditionsLabel = new cLabel ();
				conditionsLabel.SetBinding (Label.TextProperty, ConvertedBinding ("Conditions", "ListToCommaSeperatedStringConverter"));
				conditionsLabel.SetBinding (VisualElement.IsVisibleProperty, ConvertedBinding ("Conditions.Count", "NumberZeroToBoolConverter"));
				fieldsLayout.Children.Add (conditionsLabel);

				var medicationHeader = new FieldHeaderLabel ();
				medicationHeader.Text = Locale_Illness.MedicationUsage_Medication_Label;
				medicationHeader.Margin = new Thickness (0d, 9d, 0d, -1d);
				medicationHeader.SetBinding (VisualElement.IsVisibleProperty, ConvertedBinding ("MedicationUsages.Count", "NumberZeroToBoolConverter"));
				fieldsLayout.Children.Add (medicationHeader);

				var medicationLabel = new cLabel ();
				// Medications are joined with line breaks, one per line, while conditions above
				// are joined with commas.
				medicationLabel.SetBinding (Label.TextProperty, ConvertedBinding ("MedicationUsages", "ListToLineBreakSeperatedStringConverter"));
				medicationLabel.SetBinding (VisualElement.IsVisibleProperty, ConvertedBinding ("MedicationUsages.Count", "NumberZeroToBoolConverter"));
				fieldsLayout.Children.Add (medicationLabel);

				var notesHeader = new FieldHeaderLabel ();
				notesHeader.Style = (Style)FindStaticResource ("NotesFieldHeaderLabelStyle");
				fieldsLayout.Children.Add (notesHeader);

				var commentLabel = new cLabel ();
				commentLabel.SetBinding (Label.TextProperty, "Comment");
				commentLabel.Style = (Style)FindStaticResource ("CommentLabelStyle");
				commentLabel.SetBinding (VisualElement.IsVisibleProperty, ConvertedBinding ("Comment", "StringEmptyToBoolConverter"));
				fieldsLayout.Children.Add (commentLabel);

				// Neither this layout nor the mood label gets a row or column, so both sit in cell
				// 0,0 and overlap; where the mood label lands comes from its style.
				contentGrid.Children.Add (fieldsLayout);

				var moodLabel = new cLabel ();
				moodLabel.SetBinding (Label.TextProperty, ConvertedBinding ("BabyMood", "BabyMoodEnumToIconStringConverter"));
				moodLabel.Style = (Style)FindStaticResource ("BabyMoodAndCryingIntensityLabelStyle");
				moodLabel.SetBinding (VisualElement.IsVisibleProperty, ConvertedBinding ("BabyMood", "EnumDefinedToBoolConverter"));
				contentGrid.Children.Add (moodLabel);

				itemView.Content = contentGrid;
				return itemView;
			});
		}

		/// <summary>
		/// Creates a binding whose converter is taken from the resources.
		/// </summary>
		private Binding ConvertedBinding (string path, string converterKey)
		{
			// The converter is fetched on every call; if the key is not found, the binding is
			// created with a null converter.
			return new Binding (path, converter: (IValueConverter)FindStaticResource (converterKey));
		}

		/// <summary>
		/// Looks up a resource on this panel first, then on the application.
		/// </summary>
		private object FindStaticResource (string key)
		{
			// Checking the panel first lets its own entries override application resources with
			// the same key; the out variable is reused by the second lookup.
			if (Resources != null && Resources.TryGetValue (key, out var value))
				return value;
			if (Application.Current != null && Application.Current.Resources != null && Application.Current.Resources.TryGetValue (key, out value))
				return value;
			// A key found in neither dictionary yields null, so callers' casts also produce null
			// instead of throwing.
			return null;
		}
	}
}
