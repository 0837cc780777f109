/*
 * Builds in code the view for one sleeping entry in the daily journal: a JournalItemView whose
 * content is a Grid of header and value labels bound to the entry's Activity. LoadDataTemplate
 * creates the controls and registers each under a name in a new name scope. It then lays them out
 * in rows and columns, looking up styles, converters, paddings and the control template by key
 * through FindResource. FindResource checks the parentValues entries first and then application
 * resources, returning null when no source has the key.
 */
using FenraVel.Common.Services;
using FenraVel.Resx.DailyActivity.Sleeping;
using DalbeTro.Common.CustomControls;
using DalbeTro.Common.CustomControls.Base;
using DalbeTro.Pages.MainPage.Parts;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace DalbeTro.Pages.MainPage {
	public partial class DailyJournalPanel : Grid
	{
		private sealed partial class SleepingItemTemplate
		{
			internal object LoadDataTemplate()
			{
				var journalItem = new JournalItemView();
				INameScope nameScope = new NameScope();
				// Attaching the scope to the root item is what lets a FindByName on the item find
				// the names registered below.
				NameScope.SetNameScope(journalItem, nameScope);

				var detailsPanel = new Grid();
				var time = new cLabel();
				var totalLengthAndTypePanel = new Grid();
				var totalLengthLabel = new FieldHeaderLabel();
				var totalLength = new cLabel();
				var sleepTypeLabel = new FieldHeaderLabel();
				var sleepType = new cLabel();
				var interruptionsPanel = new Grid();
				var interruptionsCountLabel = new FieldHeaderLabel();
				var interruptionsCount = new cLabel();
				var interruptionsLengthLabel = new FieldHeaderLabel();
				var interruptionsLength = new cLabel();
				var interruptionReasonsLabel = new FieldHeaderLabel();
				var interruptionReasons = new cLabel();
				var notesLabel = new FieldHeaderLabel();
				var comments = new cLabel();

				RegisterName(nameScope, "DetailsPanel", detailsPanel);
				RegisterName(nameScope, "Time", time);
				RegisterName(nameScope, "TotalLengthAndTypePanel", totalLengthAndTypePanel);
				RegisterName(nameScope, "TotalLengthLabel", totalLengthLabel);
				RegisterName(nameScope, "TotalLength", totalLength);
				RegisterName(nameScope, "SleepTypeLabel", sleepTypeLabel);
				RegisterName(nameScope, "SleepType", sleepType);
				RegisterName(nameScope, "InterruptionsPanel", interruptionsPanel);
				RegisterName(nameScope, "InterruptionsCountLabel", interruptionsCountLabel);
				RegisterName(nameScope, "InterruptionsCount", interruptionsCount);
				RegisterName(nameScope, "InterruptionsLengthLabel", interruptionsLengthLabel);
				RegisterName(nameScope, "InterruptionsLength", interruptionsLength);
				RegisterName(nameScope, "InterruptionReasonsLabel", interruptionReasonsLabel);
				RegisterName(nameScope, "InterruptionReasons", interruptionReasons);
				RegisterName(nameScope, "Comments", comments);

				// If the key is not found, FindResource returns null and the cast leaves the item
				// with a null ControlTemplate.
				journalItem.ControlTemplate = (ControlTemplate)FindResource("JournalItemTemplate");
				var iconSource = new ImageResourceExtension();
				iconSource.Source = GlobalConstants.IconPaths.DailyActivities.Sleeping;
				// The extension is evaluated directly with a null service provider, turning the
				// sleeping icon path into an ImageSource.
				journalItem.BP_IconSource = (ImageSource)((IMarkupExtension)iconSource).ProvideValue(null);
				// Binding "." hands the whole binding context, the journal entry, to BP_Activity,
				// while the details grid below narrows its own context to the entry's Activity.
				journalItem.SetBinding(JournalItemView.BP_ActivityProperty, new Binding("."));

				// The children inherit this context, so paths such as SessionLengthInSeconds and
				// Interruptions resolve against Activity, not the entry.
				detailsPanel.SetBinding(BindableObject.BindingContextProperty, new Binding("Activity"));
				// Thickness is a value type, so a missing key makes this unboxing of null throw
				// instead of leaving a default padding.
				detailsPanel.Padding = (Thickness)FindResource("DetailsPanelPadding");
				detailsPanel.RowSpacing = 0;
				// Five auto rows hold, in order, the time, the length and type block, the
				// interruptions block, the notes header and the comment.
				for (int row = 0; row < 5; row++)
					detailsPanel.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

				// Binding "." passes the Activity object itself to the converter, which builds the
				// start and end text.
				time.SetBinding(Label.TextProperty, new Binding(".", converter: (IValueConverter)FindResource("SleepingToStartAndEndStringConverter")));
				time.Style = (Style)FindResource("TimeLabelStyle");
				detailsPanel.Children.Add(time);

				// Inner 2x2 grid with headers in row 0 and values in row 1. Column 0 holds total
				// length and column 1 holds sleep type; children without SetRow or SetColumn
				// default to row 0, column 0.
				Grid.SetRow(totalLengthAndTypePanel, 1);
				totalLengthAndTypePanel.RowSpacing = 0;
				totalLengthAndTypePanel.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
				totalLengthAndTypePanel.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
				totalLengthAndTypePanel.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
				totalLengthAndTypePanel.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

				totalLengthLabel.Text = Locale_Sleeping.TotalSleepLengthHistory_Label;
				totalLengthAndTypePanel.Children.Add(totalLengthLabel);

				Grid.SetRow(totalLength, 1);
				totalLength.SetBinding(Label.TextProperty, new Binding("SessionLengthInSeconds", converter: (IValueConverter)FindResource("SecondsToFormattedStringConverter")));
				totalLengthAndTypePanel.Children.Add(totalLength);

				sleepTypeLabel.Text = Locale_Sleeping.SleepType_Label;
				Grid.SetColumn(sleepTypeLabel, 1);
				totalLengthAndTypePanel.Children.Add(sleepTypeLabel);

				Grid.SetRow(sleepType, 1);
				Grid.SetColumn(sleepType, 1);
				sleepType.SetBinding(Label.TextProperty, new Binding("SleepType", converter: (IValueConverter)FindResource("SleepTypeEnumToStringConverter")));
				totalLengthAndTypePanel.Children.Add(sleepType);
				detailsPanel.Children.Add(totalLengthAndTypePanel);

				Grid.SetRow(interruptionsPanel, 2);
				interruptionsPanel.RowSpacing = 0;
				interruptionsPanel.Margin = new Thickness(0, 3, 0, 0);
				// The whole interruptions block is shown or hidden by the converter's result for
				// Interruptions.Count, evaluated again whenever that path notifies a change.
				interruptionsPanel.SetBinding(VisualElement.IsVisibleProperty, new Binding("Interruptions.Count", converter: (IValueConverter)FindResource("NumberZeroToBoolConverter")));
				interruptionsPanel.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
				interruptionsPanel.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
				// Star weights 1.3, 2.1 and 3.6 sum to 7, so the columns get about 19%, 30% and
				// 51% of the width; count, total length and reasons follow that order.
				interruptionsPanel.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1.3, GridUnitType.Star) });
				interruptionsPanel.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2.1, GridUnitType.Star) });
				interruptionsPanel.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(3.6, GridUnitType.Star) });

				interruptionsCountLabel.Text = Locale_Sleeping.InterruptionsCountHistory_Label;
				interruptionsPanel.Children.Add(interruptionsCountLabel);

				Grid.SetRow(interruptionsCount, 1);
				// No converter is given, so the count's value is shown as text by the binding's
				// default conversion.
				interruptionsCount.SetBinding(Label.TextProperty, new Binding("Interruptions.Count"));
				interruptionsPanel.Children.Add(interruptionsCount);

				interruptionsLengthLabel.Text = Locale_Sleeping.InterruptionsLengthHistoryLabel;
				Grid.SetColumn(interruptionsLengthLabel, 1);
				interruptionsPanel.Children.Add(interruptionsLengthLabel);

				Grid.SetRow(interruptionsLength, 1);
				Grid.SetColumn(interruptionsLength, 1);
				interruptionsLength.SetBinding(Label.TextProperty, new Binding("TotalInterruptionsInSeconds", converter: (IValueConverter)FindResource("SecondsToFormattedStringConverter")));
				interruptionsPanel.Children.Add(interruptionsLength);

				interruptionReasonsLabel.Text = Locale_Sleeping.SleepInterruption_Reason_Label;
				Grid.SetColumn(interruptionReasonsLabel, 2);
				interruptionsPanel.Children.Add(interruptionReasonsLabel);

				Grid.SetRow(interruptionReasons, 1);
				Grid.SetColumn(interruptionReasons, 2);
				// The converter receives the whole Interruptions collection and produces a single
				// reasons string.
				interruptionReasons.SetBinding(Label.TextProperty, new Binding("Interruptions", converter: (IValueConverter)FindResource("SleepInterruptionsToReasonsStringConverter")));
				interruptionsPanel.Children.Add(interruptionReasons);
				detailsPanel.Children.Add(interruptionsPanel);

				// Only a style is set here; no Text is assigned, so this header shows whatever the
				// style supplies.
				notesLabel.Style = (Style)FindResource("NotesFieldHeaderLabelStyle");
				Grid.SetRow(notesLabel, 3);
				detailsPanel.Children.Add(notesLabel);

				Grid.SetRow(comments, 4);
				comments.SetBinding(Label.TextProperty, new Binding("Comment"));
				comments.Style = (Style)FindResource("CommentLabelStyle");
				// Text and visibility both bind to Comment, so the converter decides from the same
				// value whether the row appears.
				comments.SetBinding(VisualElement.IsVisibleProperty, new Binding("Comment", converter: (IValueConverter)FindResource("StringEmptyToBoolConverter")));
				detailsPanel.Children.Add(comments);

				// The details grid becomes the item's Content and is shown through the
				// ControlTemplate set above.
				journalItem.Content = detailsPanel;
				return journalItem;
			}

			/// <summary>
			/// Registers the element under its name and uses that name as StyleId only when no
			/// StyleId was assigned, so an existing StyleId is kept.
			/// </summary>
			private static void RegisterName(INameScope nameScope, string name, Element element)
			{
				nameScope.RegisterName(name, element);
				if (element.StyleId == null)
					element.StyleId = name;
			}

			/// <summary>
			/// Resolves a resource key the way nearby XAML would, nearest scope first, and returns
			/// null rather than throwing when the key is absent.
			/// </summary>
			private object FindResource(string key)
			{
				if (parentValues != null)
				{
					foreach (var parent in parentValues)
					{
						// The first VisualElement in parentValues whose Resources hold the key
						// wins; entries that are not VisualElements or have no dictionary are
						// skipped.
						if (parent is VisualElement element && element.Resources != null && element.Resources.TryGetValue(key, out var value))
							return value;
					}
				}
				// Application resources act as the last fallback, checked only after every parent
				// entry misses.
				if (Application.Current != null && Application.Current.Resources != null && Application.Current.Resources.TryGetValue(key, out var appValue))
					return appValue;
				return null;
			}
		}
	}
}
