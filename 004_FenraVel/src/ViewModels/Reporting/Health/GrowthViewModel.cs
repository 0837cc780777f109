/*
 * Backs a growth chart screen that plots a child's recorded length, weight or head circumference
 * against reference percentile curves. The constructor reads the child and unit preference from
 * global settings and picks a default chart type and time span from the child's age. It then
 * starts loading history and the percentile curves. History comes from two activity stores merged
 * into one observable stream, filtered to entries with some measurement, and published through the
 * dispatcher, after which the measured points are rebuilt. Changing chart type, span or scale
 * reloads a percentile file named from those choices and the child's gender, trims it, and
 * refreshes labels and points.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reactive.Linq;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using FenraVel.Common.Helpers;
using FenraVel.Common.PCL.ViewModels.Messages;
using FenraVel.Common.Services;
using FenraVel.Contracts.Models.Activity;
using FenraVel.Contracts.Services.Navigation;
using FenraVel.Contracts.Services.Stores;
using FenraVel.Contracts.Services.Stores.Activity;
using FenraVel.Models.Base;
using FenraVel.Models.Enums;
using FenraVel.Models.Enums.Reporting;
using FenraVel.Models.Health;
using FenraVel.Models.Setting;
using FenraVel.Resx.Reporting;
using FenraVel.Resx.Shared;
using FenraVel.ViewModels.Base;
using FenraVel.ViewModels.Reporting.Health.Parts;
using GalaSoft.MvvmLight.Messaging;

namespace FenraVel.ViewModels.Reporting.Health
{
  public class GrowthViewModel : ReportingViewModel
  {
    #region Private fields
    private readonly IChildActivityStore<DoctorVisit> _doctorVisitDataService;
    private readonly IChildActivityStore<ManualVitalStat> _manualVitalStatDataService;
    private readonly IGrowthPercentilesStore _growthPercentilesStore;
    /// <summary>
    /// Subscription to the merged history stream. It is disposed before each reload and by
    /// StopLoadingHistory, so an older load's completion handler does not run into a newer History.
    /// </summary>
    private IDisposable _disposableObservable;

    #endregion

    #region Public properties
    #region Growth info properties

    private Child _selectedChild;

    public Child SelectedChild
    {
      get { return _selectedChild; }
      set
      {
        if (_selectedChild == value) return;
        _selectedChild = value;
        RaisePropertyChanged();
      }
    }
    /// <summary>
    /// Working birthdate used for every date computation. It is copied from the child in the
    /// constructor and set to the current time by PromptForRequiredFields when the child has none.
    /// </summary>
    private DateTime? _birthdate;
    private bool _isMetric;

    public bool IsMetric
    {
      get { return _isMetric; }
      set
      {
        if (_isMetric == value) return;
        _isMetric = value;
        RaisePropertyChanged();
      }
    }

    /// <summary>
    /// Picks the smallest span in the chain that covers the child's age in whole weeks. It writes
    /// the backing fields directly, so no UpdatePercentiles runs yet. For example, a child born 70
    /// days ago gives 70 / 7 = 10 weeks, which falls in the under-13 branch and selects
    /// ZeroTo13Weeks. ZeroTo9Months is never picked here, because 26 to 51 weeks choose
    /// ZeroTo12Months. With no birthdate the span stays ZeroTo4Weeks.
    /// </summary>
    private void SetDefaultValues()
    {
      var age = SelectedChild.BirthDate;
      _selectedGrowthChartType = GrowthChartTypeEnum.LengthForAge;
      var selectedTimeSpanEnum = TimeSpanEnum.ZeroTo4Weeks;
      if (age != null)
      {
        // Integer division truncates, so 27 days counts as 3 weeks and still selects ZeroTo4Weeks.
        var ageInWeeks = (DateTime.Today - age.Value).Days / 7;
        if (ageInWeeks < 4)
        {
          selectedTimeSpanEnum = TimeSpanEnum.ZeroTo4Weeks;
        }
        else if (ageInWeeks < 8)
        {
          selectedTimeSpanEnum = TimeSpanEnum.ZeroTo8Weeks;
        }
        else if (ageInWeeks < 13)
        {
          selectedTimeSpanEnum = TimeSpanEnum.ZeroTo13Weeks;
        }
        else if (ageInWeeks < 26)
        {
          selectedTimeSpanEnum = TimeSpanEnum.ZeroTo6Months;
        }
        else if (ageInWeeks < 52)
        {
          selectedTimeSpanEnum = TimeSpanEnum.ZeroTo12Months;
        }
        else if (ageInWeeks < 78)
        {
          selectedTimeSpanEnum = TimeSpanEnum.ZeroTo18Months;
        }
        else
        {
          selectedTimeSpanEnum = TimeSpanEnum.ZeroTo24Months;
        }
      }
      _selectedTimeSpan = selectedTimeSpanEnum;
    }
    #endregion
   
    private RangeObservableCollection<IChildActivity> _history;
    public RangeObservableCollection<IChildActivity> History
    {
      get { return _history ?? (_history = new RangeObservableCollection<IChildActivity>()); }
      set
      {
        if (_history == value) return;
        _history = value;
        RaisePropertyChanged();
      }
    }

    /// <summary>
    /// Stays false while loading and before the collection exists, so the empty message appears
    /// only after a finished load left no items.
    /// </summary>
    public bool DisplayNoItemsFoundMessage
    {
      get
      {
        if (_history == null) return false;
        return !IsBusy && _history.Count == 0;
      }
    }

    /// <summary>
    /// DisplayNoItemsFoundMessage is computed, so it is raised by name whenever IsBusy or the
    /// History contents change.
    /// </summary>
    private void RaisePropertyChangedForNoItemsFoundMessage()
    {
      RaisePropertyChanged("DisplayNoItemsFoundMessage");
    }

    #region Dropdown Options properties
    private GrowthChartTypeEnum _selectedGrowthChartType;
    /// <summary>
    /// The chart type, time span and scale setters each reload the percentile file and rebuild the
    /// plotted points, since all three feed the file name, the trimming or the measured values.
    /// </summary>
    public GrowthChartTypeEnum SelectedGrowthChartType
    {
      get { return _selectedGrowthChartType; }
      set
      {
        if (_selectedGrowthChartType == value) return;
        _selectedGrowthChartType = value;
        RaisePropertyChanged();
        UpdatePercentiles();
      }
    }

    private List<GrowthChartTypeEnum> _availableChartTypes;
    public List<GrowthChartTypeEnum> AvailableChartTypes
    {
      get
      {
        return _availableChartTypes ?? (_availableChartTypes = new List<GrowthChartTypeEnum>
        {
          GrowthChartTypeEnum.LengthForAge,
          GrowthChartTypeEnum.WeightForAge,
          GrowthChartTypeEnum.HeadForAge
        });
      }
    }

    private TimeSpanEnum _selectedTimeSpan;
    public TimeSpanEnum SelectedTimeSpan
    {
      get { return _selectedTimeSpan; }
      set
      {
        if (_selectedTimeSpan == value) return;
        _selectedTimeSpan = value;
        RaisePropertyChanged();
        UpdatePercentiles();
      }
    }
    
    private List<TimeSpanEnum> _availableTimeSpans;
    public List<TimeSpanEnum> AvailableTimeSpans
    {
      get
      {
        return _availableTimeSpans ?? (_availableTimeSpans = new List<TimeSpanEnum>
        {
          TimeSpanEnum.ZeroTo4Weeks,
          TimeSpanEnum.ZeroTo8Weeks,
          TimeSpanEnum.ZeroTo13Weeks,
          TimeSpanEnum.ZeroTo6Months,
          TimeSpanEnum.ZeroTo9Months,
          TimeSpanEnum.ZeroTo12Months,
          TimeSpanEnum.ZeroTo18Months,
          TimeSpanEnum.ZeroTo24Months
        });
      }
      set
      {
        if (_availableTimeSpans == value) return;
        _availableTimeSpans = value;
        RaisePropertyChanged();
      }
    }

    private GrowthChartScaleTypeEnum _selectedChartScaleType;
    public GrowthChartScaleTypeEnum SelectedChartScaleType
    {
      get { return _selectedChartScaleType; }
      set
      {
        if (_selectedChartScaleType == value) return;
        _selectedChartScaleType = value;
        RaisePropertyChanged();
        UpdatePercentiles();
      }
    }

    private List<GrowthChartScaleTypeEnum> _availableChartScales;
    public List<GrowthChartScaleTypeEnum> AvailableChartScales
    {
      get
      {
        return _availableChartScales ?? (_availableChartScales = new List<GrowthChartScaleTypeEnum>
        {
          GrowthChartScaleTypeEnum.WHO,
          GrowthChartScaleTypeEnum.CDC
        });
      }
    }

    #endregion

    #region Underlying data properties
    /// <summary>
    /// Keyed by the percentile number parsed from the file header; each list holds that curve's
    /// points in file row order.
    /// </summary>
    private Dictionary<int, IList<PercentilePoint>> _percentiles;

    public Dictionary<int, IList<PercentilePoint>> Percentiles
    {
      get { return _percentiles; }
      set
      {
        if (_percentiles == value) return;
        _percentiles = value;
        RaisePropertyChanged();
      }
    }

    private RangeObservableCollection<PercentilePoint> _actualGrowth;

    /// <summary>
    /// Measured points for the selected chart type, carrying both metric and non-metric values so
    /// the view can choose by IsMetric without a reload.
    /// </summary>
    public RangeObservableCollection<PercentilePoint> ActualGrowth
    {
      get { return _actualGrowth ?? (_actualGrowth=new RangeObservableCollection<PercentilePoint>()); }
      set
      {
        if (_actualGrowth == value) return;
        _actualGrowth = value;
        RaisePropertyChanged();
      }
    }

    private string _xAxisLabel;

    public string XAxisLabel
    {
      get { return _xAxisLabel; }
      set
      {
        if (_xAxisLabel == value) return;
        _xAxisLabel = value;
        RaisePropertyChanged();
      }
    }

    private string _yAxisLabel;

    public string YAxisLabel
    {
      get { return _yAxisLabel; }
      set
      {
        if (_yAxisLabel == value) return;
        _yAxisLabel = value;
        RaisePropertyChanged();
      }
    }

    #endregion
    #endregion

    #region Constuctors
    public GrowthViewModel(
      INavigationService navigationService,
      IChildActivityStore<DoctorVisit> doctorVisitDataService,
      IChildActivityStore<ManualVitalStat> manualVitalStatDataService,
      IGrowthPercentilesStore growthPercentilesStore): base(navigationService)
    {
      _doctorVisitDataService = doctorVisitDataService;
      _manualVitalStatDataService = manualVitalStatDataService;
      _growthPercentilesStore = growthPercentilesStore;


      // SelectedChild, its birthdate and the unit preference are read once, here in the
      // constructor.
      SelectedChild = GlobalSettings.AppSettings.SelectedChild;
      _birthdate = SelectedChild.BirthDate;

      IsMetric = GlobalSettings.AppSettings.UserAccount.UseMetric;

      // Runs before any load so the first UpdatePercentiles and UpdateActualGrowth already use the
      // age-based span.
      SetDefaultValues();

      if (IsInDesignMode)
      {
        UpdateAxisLabels();
      }
      else
      {
        // This call is not awaited. The birthdate fallback inside it runs synchronously before its
        // first await, so _birthdate is set before RefreshHistory and UpdatePercentiles
        // dereference it, while any dialog finishes later.
        PromptForRequiredFields();

        RefreshHistory();
        UpdatePercentiles();
      }
    }

    /// <summary>
    /// Checks the birthdate first and only then the gender, so at most one dialog is shown per
    /// call. A missing birthdate is replaced by the current time so the charts can still be built.
    /// When the health add-on is enabled and the user picks the edit button, an EditChildMessage is
    /// sent for the child. The button is recognised by comparing the returned text with its
    /// localized label.
    /// </summary>
    public async Task PromptForRequiredFields()
    {
      var gender = GetGenderToUse();

      if (_birthdate == null)
      {
        _birthdate = DateTime.Now;

        if (GlobalSettings.AddOnFeatures.IsHealthEnabled)
        {
          var promptResult = await GlobalServices.NotificationService.DisplayMessageWithPromptAsync(
            Locale_Reporting_Growth.Notification_BirthdateNotSet_Caption,
            string.Format(Locale_Reporting_Growth.Notification_BirthdateNotSet_Message, SelectedChild.Name),
            Locale_Reporting_Growth.Notification_BirthdateNotSet_EnterBirthdate_ButtonLabel,
            Locale_Shared.AppBar_Cancel);

          if (promptResult == Locale_Reporting_Growth.Notification_BirthdateNotSet_EnterBirthdate_ButtonLabel)
          {
            Messenger.Default.Send(new EditChildMessage(SelectedChild));
          }
        }
      }
      else if (gender != GenderEnum.Male && gender != GenderEnum.Female)
      {
        if (GlobalSettings.AddOnFeatures.IsHealthEnabled)
        {
          var promptResult = await GlobalServices.NotificationService.DisplayMessageWithPromptAsync(
            Locale_Reporting_Growth.Notification_Gender_NotSet_Caption,
            string.Format(Locale_Reporting_Growth.Notification_Gender_NotSet_Message, SelectedChild.Name),
            Locale_Reporting_Growth.Notification_Gender_NotSet_SelectGender_ButtonLabel,
            Locale_Shared.AppBar_Cancel);

          if (promptResult == Locale_Reporting_Growth.Notification_Gender_NotSet_SelectGender_ButtonLabel)
          {
            Messenger.Default.Send(new EditChildMessage(SelectedChild));
          }
        }
      }
    }
    #endregion

    /// <summary>
    /// Builds the percentile resource name from the scale, the gender, the chart type and a fixed
    /// suffix. For example, the WHO scale, a female child and WeightForAge give WHO_Girl_Weight_2y.
    /// Any gender other than Female takes the Boy_ part. The loaded series are trimmed to the span,
    /// then the labels and measured points are refreshed to match.
    /// </summary>
    public void UpdatePercentiles()
    {
      var genderToUse = GetGenderToUse();
      var stringBuilder = new StringBuilder();
      stringBuilder.Append(SelectedChartScaleType==GrowthChartScaleTypeEnum.WHO? "WHO_":"CDC_");
      stringBuilder.Append(genderToUse==GenderEnum.Female? "Girl_":"Boy_");
      switch (SelectedGrowthChartType)
      {
        case GrowthChartTypeEnum.LengthForAge:
          stringBuilder.Append("Length_");
          break;
        case GrowthChartTypeEnum.WeightForAge:
          stringBuilder.Append("Weight_");
          break;
        case GrowthChartTypeEnum.HeadForAge:
          stringBuilder.Append("Head_");
          break;
      }
      stringBuilder.Append("2y");

      Percentiles = RemoveUnNeededPercentiles(LoadPercentiles(stringBuilder.ToString()), SelectedTimeSpan);
      UpdateAxisLabels();
      UpdateActualGrowth();
    }

    /// <summary>
    /// Falls back to the child's chart gender only when Gender is Unspecified, and returns that
    /// fallback value unchecked.
    /// </summary>
    private GenderEnum GetGenderToUse()
    {
      var genderToUse = SelectedChild.Gender;
      if (genderToUse == GenderEnum.Unspecified)
      {
        genderToUse = SelectedChild.UnspecifiedGrowthChartGender;
      }
      return genderToUse;
    }

    #region Private methods
    //Returns true if we are supposed to show the x-axis in weeks
    public bool IsSelectedTimeSpanInWeeks()
    {
      return SelectedTimeSpan == TimeSpanEnum.ZeroTo4Weeks ||
             SelectedTimeSpan == TimeSpanEnum.ZeroTo8Weeks ||
             SelectedTimeSpan == TimeSpanEnum.ZeroTo13Weeks;
    }

    /// <summary>
    /// Collects items into a local list through a subscription on the default scheduler, then
    /// publishes them in one batch through the dispatcher. The birth entry goes in first, pairing
    /// the child's birth measurements with the birthdate. Setting History to null raises a change,
    /// and the getter then creates a fresh, empty collection on its next access.
    /// </summary>
    public void RefreshHistory()
    {
      IsBusy = true;
      RaisePropertyChangedForNoItemsFoundMessage();

      var newList = new List<IChildActivity>();

      if (_birthdate != null)
      {
        newList.Add(new BirthVitalStatActivityPart
        {
          VitalStat = SelectedChild.BirthVitalStat,
          OccurredDate = _birthdate.Value
        });
      }

      if (_disposableObservable != null)
      {
        _disposableObservable.Dispose();
      }

      History = null;

      IObservable<IChildActivity> observable = Observable.Empty<IChildActivity>();

      _disposableObservable =
          observable
          .Merge(LoadAllHistoryForActivity(_doctorVisitDataService))
          .Merge(LoadAllHistoryForActivity(_manualVitalStatDataService))
          .SubscribeOn(System.Reactive.Concurrency.Scheduler.Default)
          .Subscribe(item =>
          {
            // Items are read through a runtime property named VitalStat. Items whose value is null
            // or not a VitalStat are dropped.
            var vitalStat = item.GetType().GetRuntimeProperty("VitalStat").GetValue(item, null) as VitalStat;
            if (vitalStat == null) return;

            //Skip visits with no measurements that are relevant for us
            if (vitalStat.Length == 0M && vitalStat.Weight == 0M && vitalStat.HeadCircumference == 0M) return;

            // newList is only appended to here, and it is read in the completion handler, which
            // runs once the stream has finished.
            newList.Add(item);
          }, () =>
          {
            // Completion may run off the UI thread, so bound state is updated through the
            // dispatcher. Sorting newest first happens here because Merge gives no date order.
            GlobalServices.DispatcherService.BeginInvoke(() =>
            {
              IsBusy = false;
              History.ClearWithAddRange(newList.OrderByDescending(i => i.OccurredDate));
              UpdateActualGrowth();
              RaisePropertyChangedForNoItemsFoundMessage();
            });
          });
    }
    /// <summary>
    /// Upcasts each store's typed stream so both can be merged into one IChildActivity stream.
    /// </summary>
    private IObservable<IChildActivity> LoadAllHistoryForActivity<T>(IChildActivityStore<T> store) where T : IChildActivity
    {
      return
        from i in store.LoadAllActivities()
        select (IChildActivity) i;
    }

    /// <summary>
    /// Disposing ends the subscription before it completes. The dispatcher block that fills History
    /// then does not run, so only IsBusy is reset here.
    /// </summary>
    public void StopLoadingHistory()
    {
      if (_disposableObservable != null)
      {
        _disposableObservable.Dispose();
      }
      IsBusy = false;
    }

    //Removes unneeded percentiles from the percentiles list, that we got from a file based on current gender and growthChartType
    private Dictionary<int, IList<PercentilePoint>> RemoveUnNeededPercentiles(Dictionary<int, IList<PercentilePoint>> percentileList, TimeSpanEnum selectedTimeSpan)
    {
      // Converts the span to a day limit, using 7-day weeks and 31-day months, then adds 3. For
      // ZeroTo6Months that is 6 * 31 + 3 = 189, so every point whose Category exceeds 189 days is
      // removed. The series are edited in place and the same dictionary is returned. The value 20
      // applies only to a span that is not listed.
      int limit = 20;
      const int daysInWeek = 7;
      const int daysInMonth = 31;
      switch (selectedTimeSpan)
      {
        case TimeSpanEnum.ZeroTo4Weeks:
          limit = 4 * daysInWeek;
          break;
        case TimeSpanEnum.ZeroTo8Weeks:
          limit = 8 * daysInWeek;
          break;
        case TimeSpanEnum.ZeroTo13Weeks:
          limit = 13 * daysInWeek;
          break;
        case TimeSpanEnum.ZeroTo6Months:
          limit = 6 * daysInMonth;
          break;
        case TimeSpanEnum.ZeroTo9Months:
          limit = 9 * daysInMonth;
          break;
        case TimeSpanEnum.ZeroTo12Months:
          limit = 365;
          break;
        case TimeSpanEnum.ZeroTo18Months:
          limit = 18 * daysInMonth;
          break;
        case TimeSpanEnum.ZeroTo24Months:
          limit = 730;
          break;
      }
      limit += 3; //Add three to make sure we have enough for a smother looking graph

      //Iterate every percentile series we have (P3, P15, P50, etc.) and remove all percentiles over the current age
      foreach (var percentileSerie in percentileList)
      {
        // ToList takes a snapshot of the matches first, because removing items from the list while
        // enumerating it directly would throw.
        foreach (var perctile in percentileSerie.Value.Where(p => p.Category > limit).ToList())
        {
          percentileSerie.Value.Remove(perctile);
        }
      }
      return percentileList;
    }
    #endregion

    /// <summary>
    /// The X label follows the span's unit. The Y label follows both the chart type and IsMetric,
    /// and an unlisted chart type keeps the previous Y label.
    /// </summary>
    private void UpdateAxisLabels()
    {
      //Show in weeks or months to match total timespan
      XAxisLabel = IsSelectedTimeSpanInWeeks() ? Locale_Reporting_Growth.WeeksChartAxis_Label : Locale_Reporting_Growth.MonthsChartAxis_Label;

      switch (SelectedGrowthChartType)
      {
        case GrowthChartTypeEnum.LengthForAge:
          YAxisLabel = IsMetric ? Locale_Reporting_Growth.CentimetersChartAxis_Label : Locale_Reporting_Growth.InchesChartAxis_Label;
          break;
        case GrowthChartTypeEnum.HeadForAge:
          YAxisLabel = IsMetric ? Locale_Reporting_Growth.CentimetersChartAxis_Label : Locale_Reporting_Growth.InchesChartAxis_Label;
          break;
        case GrowthChartTypeEnum.WeightForAge:
          YAxisLabel = IsMetric ? Locale_Reporting_Growth.KiloGramsChartAxis_Label : Locale_Reporting_Growth.PoundsChartAxis_Label;
          break;
      }
    }

    /// <summary>
    /// Builds the plotted measurements from History up to the end of the span, converting each one
    /// to both unit systems from whichever unit it was recorded in. It requires _birthdate to be
    /// set. The end dates use calendar arithmetic, unlike the 31-day months in
    /// RemoveUnNeededPercentiles. So with ZeroTo6Months the measurements stop at the same day six
    /// months later, while the curves run to day 189.
    /// </summary>
    private void UpdateActualGrowth()
    {
      var pointList = new List<PercentilePoint>();

      var birthdate = _birthdate.Value.Date;

      DateTime endDate;
      switch (SelectedTimeSpan)
      {
        case TimeSpanEnum.ZeroTo4Weeks:
          endDate = birthdate.AddDays(28);
          break;
        case TimeSpanEnum.ZeroTo8Weeks:
          endDate = birthdate.AddDays(56);
          break;
        case TimeSpanEnum.ZeroTo13Weeks:
          endDate = birthdate.AddDays(91);
          break;
        case TimeSpanEnum.ZeroTo6Months:
          endDate = birthdate.AddMonths(6);
          break;
        case TimeSpanEnum.ZeroTo9Months:
          endDate = birthdate.AddMonths(9);
          break;
        case TimeSpanEnum.ZeroTo12Months:
          endDate = birthdate.AddYears(1);
          break;
        case TimeSpanEnum.ZeroTo18Months:
          endDate = birthdate.AddMonths(18);
          break;
        case TimeSpanEnum.ZeroTo24Months:
          endDate = birthdate.AddYears(2);
          break;
        default:
          endDate = DateTime.Now;
          break;
      }

      // History is newest first, so points are added in descending date order.
      foreach (var history in History.Where(a => a.OccurredDate <= endDate))
      {
        //Get and calculate base metric value
        VitalStat vitalStat = history.GetType().GetRuntimeProperty("VitalStat").GetValue(history, null) as VitalStat;
        if (vitalStat != null)
        {
          decimal metricValue = 0;
          decimal nonmetricValue = 0;
          switch (SelectedGrowthChartType)
          {
            case GrowthChartTypeEnum.LengthForAge:
              metricValue = vitalStat.IsLengthMetric
                ? vitalStat.Length
                : MathHelpers.InchesToCentimeters(vitalStat.Length, 3);

              nonmetricValue = !vitalStat.IsLengthMetric
                ? vitalStat.Length
                : MathHelpers.CentimetersToInches(vitalStat.Length, 3);

              break;
            case GrowthChartTypeEnum.WeightForAge:
              metricValue = vitalStat.IsWeightMetric
                ? vitalStat.Weight
                : MathHelpers.PoundsToKilograms(vitalStat.Weight, 3);

              nonmetricValue = !vitalStat.IsWeightMetric
                ? vitalStat.Weight
                : MathHelpers.KilogramsToPounds(vitalStat.Weight, 3);

              break;

            case GrowthChartTypeEnum.HeadForAge:
              metricValue = vitalStat.IsHeadMetric
                ? vitalStat.HeadCircumference
                : MathHelpers.InchesToCentimeters(vitalStat.HeadCircumference, 3);

              nonmetricValue = !vitalStat.IsHeadMetric
                ? vitalStat.HeadCircumference
                : MathHelpers.CentimetersToInches(vitalStat.HeadCircumference, 3);
              break;
          }

          //Skip zero values
          if (metricValue == 0M) continue;

          pointList.Add(new PercentilePoint
          {
            OccurredDate = history.OccurredDate.Date,
            MetricValue = metricValue,
            NonMetricValue = nonmetricValue,
            VitalStat = vitalStat
          });
        }
      }

      // Replaces the contents in place so bindings keep the same collection instance. The explicit
      // property change below also notifies views bound to the property itself.
      ActualGrowth.ClearWithAddRange(pointList);

      RaisePropertyChanged(() => ActualGrowth);
    }

    //Returns a Dictionary where the point "key" represents percentile, the point "value" series list with values
    private Dictionary<int, IList<PercentilePoint>> LoadPercentiles(string fileName)
    {
      var percentiles = new Dictionary<int, IList<PercentilePoint>>();
      try
      {
        using (var stream = _growthPercentilesStore.GetPercentilesAsStream(fileName))
        using (var reader = new StreamReader(stream))
        {
          string header = reader.ReadLine();
          if (header == null)
            return null;
          var tokens = header.Split(',');

          Dictionary<int, int> percentileKeys = new Dictionary<int, int>();
          //And create their respective percentile series
          for (int i = 1; i < tokens.Count(); i++)
          {
            // Maps the column index to its percentile key, so each row value is routed to the
            // series of its column.
            percentileKeys[i] = Int32.Parse(tokens[i].Remove(0, 1));
            percentiles.Add(percentileKeys[i], new List<PercentilePoint>());
          }

          while (!reader.EndOfStream)
          {
            var line = reader.ReadLine();
            if (line != null)
            {
              var fields = line.Split(',');
              var category = Int32.Parse(fields[0]);

              // Add the different lines
              for (int i = 1; i < fields.Count(); i++)
              {
                // Values in files are always in metric
                var percentileValue = Decimal.Parse(fields[i], NumberStyles.Any, CultureInfo.InvariantCulture);
                decimal nonMetricValue = 0;
                switch (SelectedGrowthChartType)
                {
                  case GrowthChartTypeEnum.WeightForAge:
                    nonMetricValue = MathHelpers.KilogramsToPounds(percentileValue, 3);
                    break;
                  case GrowthChartTypeEnum.LengthForAge:
                    nonMetricValue = MathHelpers.CentimetersToInches(percentileValue, 3);
                    break;
                  case GrowthChartTypeEnum.HeadForAge:
                    nonMetricValue = MathHelpers.CentimetersToInches(percentileValue, 3);
                    break;
                }
                percentiles[percentileKeys[i]].Add(new PercentilePoint
                {
                  OccurredDate = GetPercentileOccurredDate(category, SelectedTimeSpan),
                  Category = category,
                  MetricValue = percentileValue,
                  NonMetricValue = nonMetricValue
                });
              }
            }
          }
        }
      }
      catch (Exception)
      {
      }

      return percentiles;
    }

    /// <summary>
    /// Curve points are dated by adding Category days to the birthdate, which lines them up with
    /// measurements placed by OccurredDate.
    /// </summary>
    private DateTime GetPercentileOccurredDate(int category, TimeSpanEnum selectedTimeSpan)
    {
      var birthdate = _birthdate.Value.Date;
      return birthdate.AddDays(category);
    }
  }
}
