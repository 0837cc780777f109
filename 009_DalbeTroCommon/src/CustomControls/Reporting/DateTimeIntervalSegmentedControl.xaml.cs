/*
 * Lets the user pick a Daily, Weekly or Monthly grouping for chart data and rebinds chart series
 * to match. Setting the range start and end decides which segments are offered, whether the
 * control is shown, and which interval is forced. The selected interval then drives
 * UpdateSelectedSeries, which points each configured series' ItemsSource at the matching binding
 * path and gives it a shared tooltip template. Segment index and interval enum are kept in step
 * both ways: a new interval sets SelectedIndex, and a tap on a segment sets the interval through
 * OnPropertyChanged.
 */
using FenraVel.Common.Helpers;
using FenraVel.Models.Enums.Reporting;
using DalbeTro.Common.CustomControls.Base;
using DalbeTro.Common.CustomControls.Reporting.DateTimeIntervalParts;
using DalbeTro.Common.Resources.Converters;
using Syncfusion.XForms.Buttons;
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace DalbeTro.Common.CustomControls.Reporting
{
	public partial class DateTimeIntervalSegmentedControl : SfSegmentedControl
	{
		/// <summary>
		/// Built on first use by GetToolTipDataTemplate and then reused by every series and every
		/// later interval change.
		/// </summary>
		private DataTemplate _tooltipDataTemplate;

		public DateTimeIntervalSegmentedControl()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Setting either range property calls RefreshAvailableRanges, which does nothing until
		/// both hold non-default dates, so start and end can be set in any order.
		/// </summary>
		public static readonly BindableProperty BP_RangeStartProperty =
			BindableProperty.Create(nameof(BP_RangeStart), typeof(DateTime), typeof(DateTimeIntervalSegmentedControl),
				default(DateTime), BindingMode.OneWay, null, RangeChanged);
		public DateTime BP_RangeStart
		{
			get => (DateTime) GetValue(BP_RangeStartProperty);
			set => SetValue(BP_RangeStartProperty, value);
		}

		public static readonly BindableProperty BP_RangeEndProperty =
			BindableProperty.Create(nameof(BP_RangeEnd), typeof(DateTime), typeof(DateTimeIntervalSegmentedControl),
				default(DateTime), BindingMode.OneWay, null, RangeChanged);

		public DateTime BP_RangeEnd
		{
			get => (DateTime) GetValue(BP_RangeEndProperty);
			set => SetValue(BP_RangeEndProperty, value);
		}


		/// <summary>
		/// The enum values double as segment indexes, so Daily, Weekly and Monthly must stay in the
		/// same order as the items RefreshAvailableRanges adds.
		/// </summary>
		public static readonly BindableProperty BP_SelectedIntervalProperty =
			BindableProperty.Create(nameof(BP_SelectedInterval), typeof(DateTimeIntervalEnum), typeof(DateTimeIntervalSegmentedControl),
				DateTimeIntervalEnum.Daily, BindingMode.OneWay, null, SelectedIntervalChanged);

		private static void SelectedIntervalChanged(BindableObject bindable, object oldvalue, object newvalue)
		{
			if (oldvalue == newvalue || newvalue == null)
				return;
			(bindable as DateTimeIntervalSegmentedControl).SelectedIndex = (int) newvalue;
			(bindable as DateTimeIntervalSegmentedControl).UpdateSelectedSeries();
		}

		public DateTimeIntervalEnum BP_SelectedInterval
		{
			get => (DateTimeIntervalEnum) GetValue(BP_SelectedIntervalProperty);
			set => SetValue(BP_SelectedIntervalProperty, value);
		}

		/// <summary>
		/// The callback runs only when a different list is assigned; adding to or removing from the
		/// same list instance does not rebind any series.
		/// </summary>
		public static readonly BindableProperty BP_ChartSeriesConfigurationsProperty =
			BindableProperty.Create(nameof(BP_ChartSeriesConfigurations), typeof(List<ChartSeriesConfiguration>), typeof(DateTimeIntervalSegmentedControl),
				default(List<ChartSeriesConfiguration>), BindingMode.OneWay, null, chartSeriesConfigurationChanged);

		private static void chartSeriesConfigurationChanged(BindableObject bindable, object oldvalue, object newvalue)
		{
			if (oldvalue == newvalue)
				return;
			var control = bindable as DateTimeIntervalSegmentedControl;
			if (control == null)
				return;
			control.UpdateSelectedSeries();
		}

		public List<ChartSeriesConfiguration> BP_ChartSeriesConfigurations
		{
			get => (List<ChartSeriesConfiguration>) GetValue(BP_ChartSeriesConfigurationsProperty);
			set => SetValue(BP_ChartSeriesConfigurationsProperty, value);
		}

		public static readonly BindableProperty BP_ToolTipValueConverterProperty =
			BindableProperty.Create(nameof(BP_ToolTipValueConverter), typeof(IValueConverter), typeof(DateTimeIntervalSegmentedControl),
				default(IValueConverter), BindingMode.OneWay);

		public IValueConverter BP_ToolTipValueConverter
		{
			get => (IValueConverter) GetValue(BP_ToolTipValueConverterProperty);
			set => SetValue(BP_ToolTipValueConverterProperty, value);
		}

		public static readonly BindableProperty BP_ToolTipBehaviorProperty =
			BindableProperty.Create("BP_ChartTooltipBehavior", typeof(Syncfusion.SfChart.XForms.ChartTooltipBehavior), typeof(DateTimeIntervalSegmentedControl),
				default(Syncfusion.SfChart.XForms.ChartTooltipBehavior), BindingMode.OneWay);

		public Syncfusion.SfChart.XForms.ChartTooltipBehavior BP_ChartTooltipBehavior
		{
			get => (Syncfusion.SfChart.XForms.ChartTooltipBehavior) GetValue(BP_ToolTipBehaviorProperty);
			set => SetValue(BP_ToolTipBehaviorProperty, value);
		}

		private static void RangeChanged(BindableObject bindable, object oldvalue, object newvalue)
		{
			if (oldvalue == newvalue || newvalue == null)
				return;
			(bindable as DateTimeIntervalSegmentedControl)?.RefreshAvailableRanges();
		}

		private void RefreshAvailableRanges()
		{
			if (BP_RangeStart == default(DateTime) || BP_RangeEnd == default(DateTime))
				return;

			// TimeSpan.Days counts whole days only, so 19 days and 23 hours gives 19 and still
			// hides the control; an end before the start gives a negative count and also hides it.
			int days = (BP_RangeEnd - BP_RangeStart).Days;

			if (days < 20)
			{
				IsVisible = false;
				BP_SelectedInterval = DateTimeIntervalEnum.Daily;
				return;
			}

			List<string> _dataSource = new List<string>()
			{
				EnumHelpers.DateTimeIntervalEnumToString(DateTimeIntervalEnum.Daily),
				EnumHelpers.DateTimeIntervalEnumToString(DateTimeIntervalEnum.Weekly)
			};

			IsVisible = true;

			// Example: a 73-day range gets three segments and is forced to Weekly, and a 200-day
			// range is forced to Monthly; above 59 days any earlier choice is overwritten.
			if (days > 59)
			{
				_dataSource.Add(EnumHelpers.DateTimeIntervalEnumToString(DateTimeIntervalEnum.Monthly));
				VisibleSegmentsCount = 3;
				if (days > 180)
				{
					BP_SelectedInterval = DateTimeIntervalEnum.Monthly;
				}
				else
				{
					BP_SelectedInterval = DateTimeIntervalEnum.Weekly;
				}
			}
			else
			{
				// Between 20 and 59 days Monthly is not offered, so a Monthly selection moves to
				// Weekly, while Daily or Weekly stay as chosen.
				VisibleSegmentsCount = 2;

				if (BP_SelectedInterval == DateTimeIntervalEnum.Monthly)
				{
					BP_SelectedInterval = DateTimeIntervalEnum.Weekly;
				}
			}

			// The list always starts Daily, Weekly, so each segment index matches its enum value.
			ItemsSource = _dataSource;
		}

		protected override void OnPropertyChanged(string propertyName = null)
		{
			base.OnPropertyChanged(propertyName);
			// A tap changes SelectedIndex; copying it into BP_SelectedInterval runs
			// SelectedIntervalChanged, which rebinds the series. Indexes with no enum value, such
			// as -1, are ignored.
			if (propertyName == "SelectedIndex")
			{
				if (Enum.IsDefined(typeof(DateTimeIntervalEnum), SelectedIndex))
				{
					BP_SelectedInterval = (DateTimeIntervalEnum) SelectedIndex;
				}
			}
		}

		private void UpdateSelectedSeries()
		{
			if (BP_ChartSeriesConfigurations == null || BP_ChartSeriesConfigurations.Count == 0)
				return;

			foreach (ChartSeriesConfiguration config in BP_ChartSeriesConfigurations)
			{
				string path;

				// With DailyWeeklyMonthlyChartItems set, the path is that name plus a fixed
				// property name, e.g. Sales and Weekly give Sales.WeeklyItems; otherwise the
				// DailyItems, WeeklyItems or MonthlyItems strings are used as paths themselves.
				bool hasDailyWeeklyMonthly = !string.IsNullOrWhiteSpace(config.DailyWeeklyMonthlyChartItems);
				
				string one = config.DailyWeeklyMonthlyChartItems + ".";

				// The daily path is the default, so the Daily case and any unlisted enum value
				// keep it.
				path = hasDailyWeeklyMonthly ? one + nameof(config.DailyItems) : config.DailyItems;

				switch (BP_SelectedInterval)
				{
					case DateTimeIntervalEnum.Daily:
					{
						break;
					}
					case DateTimeIntervalEnum.Weekly:
					{
						path = hasDailyWeeklyMonthly ? one + nameof(config.WeeklyItems) : config.WeeklyItems;
						break;
					}
					case DateTimeIntervalEnum.Monthly:
					{
						path = hasDailyWeeklyMonthly ? one + nameof(config.MonthlyItems) : config.MonthlyItems;
						break;
					}
				}

				// Any open tooltip is hidden before the series' data source is swapped.
				BP_ChartTooltipBehavior?.Hide(true);

				// The string path is resolved against each series' own BindingContext.
				config.ChartSeries.SetBinding(Syncfusion.SfChart.XForms.ChartSeries.ItemsSourceProperty, path);
				config.ChartSeries.TooltipTemplate = GetToolTipDataTemplate();
			}
		}

		DataTemplate GetToolTipDataTemplate()
		{
			// The template is created once; every later call returns the cached instance.
			return _tooltipDataTemplate ?? (_tooltipDataTemplate = new DataTemplate(() =>
			{
				var Category = new cLabel
				{
					HorizontalOptions = LayoutOptions.Center,
					FontAttributes = FontAttributes.Bold,
					CharacterSpacing = 0.5
				};
				// The first line shows the item's Category with line feeds replaced by spaces; the
				// second binds the whole data item and passes this control to its converter.
				Category.SetBinding(Label.TextProperty, new Binding("Category", converter: new ReplaceLineFeedWithSpaceConverter()));
				cLabel lblValue = new cLabel
				{
					HorizontalOptions = LayoutOptions.Center
				};
				lblValue.SetDynamicResource(Label.FontFamilyProperty, "FontFamilyValueRegular");
				lblValue.SetBinding(Label.TextProperty, new Binding(".", converter: new DayTimeIntervalToolTipTemplateConverter(this)));
				StackLayout stack = new StackLayout
				{
					Padding = new Thickness(6, 3, 6, 2),
					Spacing = 0
				};
				stack.Children.Add(Category);
				stack.Children.Add(lblValue);
				return stack;
			}));
		}
	}
}
