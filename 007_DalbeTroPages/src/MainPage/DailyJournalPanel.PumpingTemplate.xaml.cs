/*
 * Builds, in code, the view for one pumping entry in the daily journal and returns it as a data
 * template's content. LoadDataTemplate creates a JournalItemView wrapping a four-row details grid:
 * time, a three-column block of total, left and right amounts with session lengths, a notes
 * heading and the comment. Bindings flow from the item through its Activity property to the
 * labels. Styles, converters, the control template and padding are looked up through FindResource,
 * which searches the parentValues entries in order and then the application resources.
 */
using System.Collections.Generic;
using FenraVel.Common.Services;
using FenraVel.Resx.DailyActivity.BreastFeeding;
using DalbeTro.Common.CustomControls;
using DalbeTro.Common.CustomControls.Base;
using DalbeTro.Pages.MainPage.Parts;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace DalbeTro.Pages.MainPage
{
	public partial class DailyJournalPanel : Grid
	{
		private sealed partial class PumpingItemTemplate
		{
			/// <summary>
			/// Called once per realized item, so each call returns a fresh, unshared view tree.
			/// </summary>
			internal object LoadDataTemplate()
			{
				JournalItemView journalItemView = new JournalItemView();
				Grid mainStackLayout = new Grid();
				cLabel timeLabel = new cLabel();
				Grid coveredView_GridDetails = new Grid();
				FieldHeaderLabel sleepingView_Turned1stHeading = new FieldHeaderLabel();
				AmountWithSuffixLabel sleepingView_Turned1st = new AmountWithSuffixLabel();
				cLabel coveredView_TotalDetails = new cLabel();
				FieldHeaderLabel sleepingView_LeftHeading = new FieldHeaderLabel();
				AmountWithSuffixLabel sleepingView_LeftAmount = new AmountWithSuffixLabel();
				cLabel coveredView_LeftDetails = new cLabel();
				FieldHeaderLabel sleepingView_RightHeading = new FieldHeaderLabel();
				AmountWithSuffixLabel sleepingView_RightAmount = new AmountWithSuffixLabel();
				cLabel coveredView_RightDetails = new cLabel();
				FieldHeaderLabel commentCover_Comments = new FieldHeaderLabel();
				cLabel commentCover_CommentBox = new cLabel();

				// The name scope is attached to the outer journalItemView, so the four registered
				// names resolve from that root; registering the same name twice in one scope would
				// throw, which is why each call makes its own scope.
				NameScope nameScope = new NameScope();
				NameScope.SetNameScope(journalItemView, nameScope);
				((INameScope)nameScope).RegisterName("DetailsPanel", mainStackLayout);
				// StyleId is filled only when still null, so a value already set elsewhere is
				// kept.
				if (mainStackLayout.StyleId == null)
				{
					mainStackLayout.StyleId = "DetailsPanel";
				}
				((INameScope)nameScope).RegisterName("TotalLength", coveredView_TotalDetails);
				if (coveredView_TotalDetails.StyleId == null)
				{
					coveredView_TotalDetails.StyleId = "TotalLength";
				}
				((INameScope)nameScope).RegisterName("LeftLength", coveredView_LeftDetails);
				if (coveredView_LeftDetails.StyleId == null)
				{
					coveredView_LeftDetails.StyleId = "LeftLength";
				}
				((INameScope)nameScope).RegisterName("RightLength", coveredView_RightDetails);
				if (coveredView_RightDetails.StyleId == null)
				{
					coveredView_RightDetails.StyleId = "RightLength";
				}

				// The cast throws InvalidCastException if the resource under this key is not a
				// ControlTemplate; the same holds for every typed FindResource cast below.
				journalItemView.ControlTemplate = (ControlTemplate)FindResource("JournalItemTemplate");
				ImageResourceExtension iconResource = new ImageResourceExtension();
				iconResource.Source = GlobalConstants.IconPaths.DailyActivities.Pumping;
				// The markup extension is invoked directly with a null service provider, outside
				// XAML parsing, to turn the icon path into an ImageSource.
				journalItemView.BP_IconSource = (ImageSource)((IMarkupExtension)iconResource).ProvideValue(null);
				// The "." path binds the whole item context to BP_Activity, while the details grid
				// below narrows its own context to the item's Activity.
				journalItemView.SetBinding(JournalItemView.BP_ActivityProperty, new Binding("."));

				// Every binding inside the details grid, such as OccurredDate, TotalAmount or
				// Comment, resolves against Activity rather than the item itself.
				mainStackLayout.SetBinding(BindableObject.BindingContextProperty, new Binding("Activity"));
				mainStackLayout.Padding = (Thickness)FindResource("DetailsPanelPadding");
				mainStackLayout.SetValue(Grid.RowSpacingProperty, 0.0);
				// Four auto-height rows hold the time label (row 0), the amounts grid (row 1), the
				// notes heading (row 2) and the comment (row 3).
				mainStackLayout.RowDefinitions = new RowDefinitionCollection
				{
					new RowDefinition { Height = GridLength.Auto },
					new RowDefinition { Height = GridLength.Auto },
					new RowDefinition { Height = GridLength.Auto },
					new RowDefinition { Height = GridLength.Auto }
				};

				// No row is set, so the time label sits in row 0 by default.
				timeLabel.SetBinding(Label.TextProperty, new Binding("OccurredDate", converter: (IValueConverter)FindResource("DateTimeToTimeConverter")));
				timeLabel.Style = (Style)FindResource("TimeLabelStyle");
				mainStackLayout.Children.Add(timeLabel);

				coveredView_GridDetails.SetValue(Grid.RowProperty, 1);
				coveredView_GridDetails.SetValue(Grid.RowSpacingProperty, 0.0);
				coveredView_GridDetails.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
				coveredView_GridDetails.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
				coveredView_GridDetails.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
				// Three equal star columns split the width into thirds: column 0 total, column 1
				// left, column 2 right.
				coveredView_GridDetails.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
				coveredView_GridDetails.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
				coveredView_GridDetails.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

				// The heading keeps the default row 0 and column 0; the amount and duration
				// beneath it take rows 1 and 2.
				sleepingView_Turned1stHeading.SetValue(Label.TextProperty, Locale_BreastFeeding.History_Total_Label);
				coveredView_GridDetails.Children.Add(sleepingView_Turned1stHeading);
				sleepingView_Turned1st.SetValue(Grid.RowProperty, 1);
				sleepingView_Turned1st.SetBinding(AmountWithSuffixLabel.AmountProperty, new Binding("TotalAmount"));
				// Each amount label also binds IsMetric, so all three columns switch units
				// together when Activity.IsMetric changes.
				sleepingView_Turned1st.SetBinding(AmountWithSuffixLabel.IsMetricProperty, new Binding("IsMetric"));
				coveredView_GridDetails.Children.Add(sleepingView_Turned1st);
				coveredView_TotalDetails.SetValue(Grid.RowProperty, 2);
				// A 3-unit top margin separates the duration line from the amount above it.
				coveredView_TotalDetails.SetValue(View.MarginProperty, new Thickness(0.0, 3.0, 0.0, 0.0));
				// The converter turns a seconds count into display text; the left and right
				// columns repeat this with their own seconds properties.
				coveredView_TotalDetails.SetBinding(Label.TextProperty, new Binding("TotalSessionLengthInSeconds", converter: (IValueConverter)FindResource("SecondsToFormattedStringConverter")));
				coveredView_GridDetails.Children.Add(coveredView_TotalDetails);

				sleepingView_LeftHeading.SetValue(Label.TextProperty, Locale_BreastFeeding.LeftBreastAbbreviation);
				sleepingView_LeftHeading.SetValue(Grid.ColumnProperty, 1);
				coveredView_GridDetails.Children.Add(sleepingView_LeftHeading);
				sleepingView_LeftAmount.SetValue(Grid.RowProperty, 1);
				sleepingView_LeftAmount.SetValue(Grid.ColumnProperty, 1);
				sleepingView_LeftAmount.SetBinding(AmountWithSuffixLabel.AmountProperty, new Binding("LeftAmount"));
				sleepingView_LeftAmount.SetBinding(AmountWithSuffixLabel.IsMetricProperty, new Binding("IsMetric"));
				coveredView_GridDetails.Children.Add(sleepingView_LeftAmount);
				coveredView_LeftDetails.SetValue(Grid.RowProperty, 2);
				coveredView_LeftDetails.SetValue(Grid.ColumnProperty, 1);
				coveredView_LeftDetails.SetValue(View.MarginProperty, new Thickness(0.0, 3.0, 0.0, 0.0));
				coveredView_LeftDetails.SetBinding(Label.TextProperty, new Binding("LeftSessionLengthInSeconds", converter: (IValueConverter)FindResource("SecondsToFormattedStringConverter")));
				coveredView_GridDetails.Children.Add(coveredView_LeftDetails);

				sleepingView_RightHeading.SetValue(Label.TextProperty, Locale_BreastFeeding.RightBreastAbbreviation);
				sleepingView_RightHeading.SetValue(Grid.ColumnProperty, 2);
				coveredView_GridDetails.Children.Add(sleepingView_RightHeading);
				sleepingView_RightAmount.SetValue(Grid.RowProperty, 1);
				sleepingView_RightAmount.SetValue(Grid.ColumnProperty, 2);
				sleepingView_RightAmount.SetBinding(AmountWithSuffixLabel.AmountProperty, new Binding("RightAmount"));
				sleepingView_RightAmount.SetBinding(AmountWithSuffixLabel.IsMetricProperty, new Binding("IsMetric"));
				coveredView_GridDetails.Children.Add(sleepingView_RightAmount);
				coveredView_RightDetails.SetValue(Grid.RowProperty, 2);
				coveredView_RightDetails.SetValue(Grid.ColumnProperty, 2);
				coveredView_RightDetails.SetValue(View.MarginProperty, new Thickness(0.0, 3.0, 0.0, 0.0));
				coveredView_RightDetails.SetBinding(Label.TextProperty, new Binding("RightSessionLengthInSeconds", converter: (IValueConverter)FindResource("SecondsToFormattedStringConverter")));
				coveredView_GridDetails.Children.Add(coveredView_RightDetails);
				mainStackLayout.Children.Add(coveredView_GridDetails);

				// The notes heading gets only a style and no visibility binding, so it is shown
				// regardless of the comment.
				commentCover_Comments.SetValue(Grid.RowProperty, 2);
				commentCover_Comments.Style = (Style)FindResource("NotesFieldHeaderLabelStyle");
				mainStackLayout.Children.Add(commentCover_Comments);

				commentCover_CommentBox.SetValue(Grid.RowProperty, 3);
				commentCover_CommentBox.SetBinding(Label.TextProperty, new Binding("Comment"));
				commentCover_CommentBox.Style = (Style)FindResource("CommentLabelStyle");
				// The comment label's visibility is bound to the same Comment value through
				// StringEmptyToBoolConverter.
				commentCover_CommentBox.SetBinding(VisualElement.IsVisibleProperty, new Binding("Comment", converter: (IValueConverter)FindResource("StringEmptyToBoolConverter")));
				mainStackLayout.Children.Add(commentCover_CommentBox);

				// The details grid becomes the content presented inside the JournalItemView's
				// control template.
				journalItemView.Content = mainStackLayout;
				return journalItemView;
			}

			/// <summary>
			/// Resolves a resource key by walking parentValues in order and returning the first
			/// match, so an earlier entry hides the same key in later ones.
			/// </summary>
			private object FindResource(string key)
			{
				foreach (object parent in parentValues)
				{
					// An entry contributes either its Resources if it is a VisualElement, or
					// itself if it is a ResourceDictionary; any other kind of entry is skipped.
					ResourceDictionary resources = (parent as VisualElement)?.Resources ?? parent as ResourceDictionary;
					if (resources != null && resources.TryGetValue(key, out object value))
					{
						return value;
					}
				}
				// Application resources are consulted only after every parent entry misses, and
				// only when an application instance exists.
				if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out object appValue))
				{
					return appValue;
				}
				// A key found nowhere stops the build with an exception naming the key, rather
				// than leaving a null style or converter in place.
				throw new KeyNotFoundException("StaticResource not found for key " + key);
			}
		}
	}
}
