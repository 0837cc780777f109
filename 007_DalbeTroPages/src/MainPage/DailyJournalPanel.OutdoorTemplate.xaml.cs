/*
 * Builds in code the view for one outdoor-session entry in the daily journal. It makes a
 * two-column grid of labels bound to the entry's Activity and wraps that grid in a
 * JournalItemView, which supplies the shared item layout and the outdoor icon. Styles, converters
 * and the item control template are all looked up from resources when LoadDataTemplate runs, so
 * those keys must exist by then.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using DalbeTro.Common.CustomControls.Base;
using DalbeTro.Common.CustomControls;
using DalbeTro.Pages.MainPage.Parts;
using FenraVel.Common.Services;

namespace DalbeTro.Pages.MainPage
{
	public partial class DailyJournalPanel : Grid
	{
		private sealed partial class OutdoorItemTemplate
		{
			/// <summary>
			/// Builds a new view tree on each call. parentValues[0] must be a VisualElement whose
			/// Resources contain "JournalItemTemplate"; otherwise the cast or the lookup fails.
			/// </summary>
			internal object LoadDataTemplate()
			{
				// The star widths 1 and 2 give the left column one third of the width and the
				// right column two thirds. Every row sizes to its content, so a hidden label
				// leaves no gap.
				var grid = new Grid
				{
					Padding = (Thickness)Application.Current.Resources["DetailsPanelPadding"],
					RowSpacing = 0,
					RowDefinitions =
					{
						new RowDefinition { Height = GridLength.Auto}, //DateTime & BabyMood
						new RowDefinition { Height = GridLength.Auto}, //Session length & Carrier headers
						new RowDefinition{Height = GridLength.Auto}, //Session length & Carrier
						new RowDefinition{Height = GridLength.Auto}, //Asleep comment
						new RowDefinition{Height = GridLength.Auto}, //Notes header
						new RowDefinition{Height = GridLength.Auto} //comment
					},
					ColumnDefinitions =
					{
						new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
						new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) }
					}
				};
				// Narrows the grid's context to the item's Activity, so every path below
				// (OccurredDate, BabyMood, Carriers, Comment) resolves on that object rather than
				// on the item.
				grid.SetBinding(BindableObject.BindingContextProperty, "Activity");

				var dateTimeLabel = new cLabel();
				Grid.SetColumnSpan(dateTimeLabel, 2);
				dateTimeLabel.SetBinding(Label.TextProperty, new Binding("OccurredDate", converter: (IValueConverter)Application.Current.Resources["DateTimeToTimeConverter"]));
				dateTimeLabel.Style = (Style)Application.Current.Resources["TimeLabelStyle"];
				grid.Children.Add(dateTimeLabel);

				var babyMoodLabel = new cLabel();
				Grid.SetColumn(babyMoodLabel, 1);
				// The mood icon spans rows 0 and 1 of the right column, beside the time label and
				// the session-length header.
				Grid.SetRowSpan(babyMoodLabel, 2);
				babyMoodLabel.SetBinding(Label.TextProperty, new Binding("BabyMood", converter: (IValueConverter)Application.Current.Resources["BabyMoodEnumToIconStringConverter"]));
				babyMoodLabel.Style = (Style)Application.Current.Resources["BabyMoodAndCryingIntensityLabelStyle"];
				babyMoodLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("BabyMood", converter: (IValueConverter)Application.Current.Resources["EnumDefinedToBoolConverter"]));
				grid.Children.Add(babyMoodLabel);

				var sessionLengthHeader = new FieldHeaderLabel
				{
					Text = FenraVel.Resx.Shared.Locale_Shared.History_SessionLength
				};
				Grid.SetRow(sessionLengthHeader, 1);
				grid.Children.Add(sessionLengthHeader);

				var sessionLengthLabel = new cLabel();
				Grid.SetRow(sessionLengthLabel, 2);
				sessionLengthLabel.SetBinding(Label.TextProperty, new Binding("SessionLengthInSeconds", converter: (IValueConverter)Application.Current.Resources["SecondsToFormattedStringConverter"]));
				grid.Children.Add(sessionLengthLabel);

				var carrierHeader = new FieldHeaderLabel
				{
					Text =  FenraVel.Resx.BabyCare.Outdoor.Locale_Outdoor.Carrier_Label
				};
				Grid.SetColumn(carrierHeader, 1);
				Grid.SetRow(carrierHeader, 1);
				grid.Children.Add(carrierHeader);

				var carriersLabel = new cLabel();
				Grid.SetColumn(carriersLabel, 1);
				Grid.SetRow(carriersLabel, 2);
				carriersLabel.SetBinding(Label.TextProperty, new Binding("Carriers", converter: (IValueConverter)Application.Current.Resources["ListToCommaSeperatedStringConverter"]));
				// Visibility binds to Carriers.Count rather than Carriers, so the zero check gets
				// a number. The text binds to the list itself and is joined into one string.
				carriersLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("Carriers.Count", converter: (IValueConverter)Application.Current.Resources["NumberZeroToBoolConverter"]));
				grid.Children.Add(carriersLabel);

				var wasAsleepLabel = new cLabel
				{
					Text = FenraVel.Resx.BabyCare.Outdoor.Locale_Outdoor.WasAsleep_HistoryLabel,
					Margin = new Thickness(0, 10, 0, 0)
				};
				Grid.SetColumnSpan(wasAsleepLabel, 2);
				Grid.SetRow(wasAsleepLabel, 3);
				wasAsleepLabel.Style = (Style)Application.Current.Resources["SmallerValueLabelStyle"];
				// The text is fixed localized wording; only its visibility depends on data, bound
				// directly to the boolean WasAsleep.
				wasAsleepLabel.SetBinding(VisualElement.IsVisibleProperty, "WasAsleep");
				grid.Children.Add(wasAsleepLabel);

				// No Text is set here, so this header is shaped only by
				// NotesFieldHeaderLabelStyle. It has no visibility binding and so stays shown even
				// when the comment below is hidden.
				var notesHeader = new FieldHeaderLabel();
				Grid.SetRow(notesHeader, 4);
				notesHeader.Style = (Style)Application.Current.Resources["NotesFieldHeaderLabelStyle"];
				grid.Children.Add(notesHeader);

				var commentLabel = new cLabel();
				Grid.SetRow(commentLabel, 5);
				Grid.SetColumnSpan(commentLabel, 2);
				commentLabel.SetBinding(Label.TextProperty, "Comment");
				commentLabel.Style = (Style)Application.Current.Resources["CommentLabelStyle"];
				commentLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("Comment", converter: (IValueConverter)Application.Current.Resources["StringEmptyToBoolConverter"]));
				grid.Children.Add(commentLabel);

				var itemView = new JournalItemView
				{
					ControlTemplate = (ControlTemplate)((VisualElement)parentValues[0]).Resources["JournalItemTemplate"],
					BP_IconSource = (ImageSource)((IMarkupExtension)new ImageResourceExtension { Source = GlobalConstants.IconPaths.BabyCare.Outdoor }).ProvideValue(null)
				};
				// "." binds the item view to the whole binding context, the journal item, while
				// the grid beneath it sees only that item's Activity.
				itemView.SetBinding(JournalItemView.BP_ActivityProperty, ".");
				itemView.Content = grid;

				return itemView;
			}
		}
	}
}
