/*
 * Routes a glance item's detail request to a screen. DisplayGlanceDetails finds the menu item the
 * glance item points to and branches on the requested action: it opens one matching event or the
 * event list, prepares a new event or activity entry, or switches an activity screen to history
 * before navigating. GetViewModelForMenuItem supplies the activity view model for the history
 * branch. RaisePropertyChanged raises the locator's change notification and reports handler
 * exceptions to analytics. Several branches set a view model property to null and then read it
 * back, so they rely on the property getter returning a usable instance.
 */
using Funq;
using FenraVel.Common.PCL.Contracts.Services.Serializer;
using FenraVel.Common.PCL.ViewModels.Events;
using FenraVel.Common.PCL.ViewModels.Main.GlanceParts.Health;
using FenraVel.Common.PCL.ViewModels.Messages;
using FenraVel.Common.Services;
using FenraVel.Models.Enums.Setting;
using FenraVel.Models.Event.ExtendedData;
using FenraVel.Models.Setting;
using FenraVel.Resx.Main;
using FenraVel.ViewModels.Base.Interfaces;
using System;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using FenraVel.Contracts.Services.Stores.ApplicationSettings;

namespace FenraVel.ViewModels
{
    public partial class ViewModelLocator : System.ComponentModel.INotifyPropertyChanged
    {
        private async Task DisplayGlanceDetails(DisplayGlanceDetailsMessage message)
        {
            var glanceItem = message.GlanceItem;

            // A message without a glance item is ignored, with no navigation and no error.
            if (glanceItem == null)
            {
                return;
            }

            // The glance item names its target through DisplayDetailsMenuItem. If no available
            // menu item has that id, the method returns before any action runs.
            var menuItem = GetAllAvailableMenuItems().FirstOrDefault(m => m.MenuItemId == glanceItem.DisplayDetailsMenuItem);

            if (menuItem == null)
            {
                return;
            }

            // For AddNew and ViewHistory, the menu item's own action runs before the branch below.
            // In ViewHistory it has already run even when that branch later returns without
            // navigating.
            if (message.Action == GlanceItemDetailActionEnum.AddNew || message.Action == GlanceItemDetailActionEnum.ViewHistory)
            {
                menuItem.MenuItemAction?.Invoke();
            }

            switch (message.Action)
            {
                case GlanceItemDetailActionEnum.ViewEventDetail:

                    // The property is cleared and then read back without a null check, so
                    // RefreshData runs on whatever instance the getter supplies after clearing.
                    this.ManageEventsViewModel = null;
                    var manageVM = this.ManageEventsViewModel;

                    await manageVM.RefreshData();

                    var activityType = menuItem.ActivityType;
                    var childId = GlobalSettings.AppSettings.SelectedChild.ChildId;
                    var familyId = GlobalSettings.AppSettings.SelectedFamily.FamilyId;

                    // ToList copies EventsForDisplay first, so the filter works on a fixed list.
                    var display = manageVM
                        .EventsForDisplay
                        .ToList()
                        .Where(e =>
                        {
                            // An event is kept only if its menu item matches the glance item's.
                            // Child activities also require the selected child's id, and Family
                            // activities require the selected family's id. Any other activity type
                            // keeps every matching event. For example, with three matching events
                            // of a Child activity and only one for the selected child, display
                            // holds one event.
                            if (e?.Event == null || e.Event.MenuItem != glanceItem.DisplayDetailsMenuItem)
                            {
                                return false;
                            }
                            else if (activityType == ActivityType.Child)
                            {
                                return e.Event.ChildId == childId;
                            }
                            else if (activityType == ActivityType.Family)
                            {
                                return e.Event.FamilyId == familyId;
                            }

                            return true;
                        })
                        .ToList();

                    //If we only have 1 resulting event, we can go directly into the details to view it. else we need to go to the manage event page
                    if (display.Count == 1)
                    {
                        manageVM.ViewEventDetails(display.First());
                        // Only this branch clears the property again. The navigation branch leaves
                        // the refreshed instance in place.
                        this.ManageEventsViewModel = null;

                    }
                    else
                    {
                        await _navigationService.NavigateToAsync(GlobalConstants.Pages.Events.ManageEventsPage).ConfigureAwait(false);
                    }

                    break;
                case GlanceItemDetailActionEnum.AddNewEvent:
                    // The view model is cleared and then read back, so the menu item is set on the
                    // instance the getter returns.
                    this.AddEditEventViewModel = null;
                    this.AddEditEventViewModel.Event.MenuItem = menuItem.MenuItemId;

                    if (glanceItem.DisplayDetailsMenuItem == ValidMenuItems.Illness)
                    {
                        // The cast requires every Illness glance item to be an
                        // IllnessMedicationGlanceItem; any other type throws here.
                        var medGlanceItem = (IllnessMedicationGlanceItem)glanceItem;

                        // The first medication usage is filled from the glance item, so the
                        // extended settings must already hold at least one usage at index 0.
                        this.AddEditEventViewModel.ExtendedActivitySettings.MedicationUsages[0].Medication = medGlanceItem.Medication;
                    }

                    await this.AddEditEventViewModel.NavigationService.NavigateToAsync(GlobalConstants.Pages.Events.AddEditEventPage).ConfigureAwait(false);
                    break;
                case GlanceItemDetailActionEnum.AddNew:

                    // The prompt appears only when the glance item has both an event and extended
                    // details. Otherwise it goes straight to the menu item's page.
                    if (glanceItem.HasEventExtendedDetails && glanceItem.HasEvent)
                    {
                        var answer = await GlobalServices.NotificationService.DisplayMessageWithPromptAsync(
                            Locale_Glance.AddNew_UpcomingEvent_PromptCaption,
                            string.Format(Locale_Glance.AddNew_UpcomingEvent_PromptMessage, glanceItem.EventExtendedDetails),
                            new[] { Locale_Glance.AddNew_UpcomingEvent_Prompt_Yes, Locale_Glance.AddNew_UpcomingEvent_Prompt_No });

                        // Only an answer equal to the Yes text copies the previous usages. Any
                        // other answer skips the copy, but navigation below still happens.
                        if (answer == Locale_Glance.AddNew_UpcomingEvent_Prompt_Yes)
                        {
                            if (glanceItem.DisplayDetailsMenuItem == ValidMenuItems.Supplement)
                            {
                                try
                                {
                                    // The related event's extended data is deserialized as
                                    // supplement data, and its usages are passed to the supplement
                                    // entry's ClearWithAddRange.
                                    var supplementData = ContainerLocator.Container.Resolve<ISerializer>().Deserialize<SupplementExtendedEventData>(glanceItem.RelatedEvent.ExtendedActivityData);
                                    SupplementViewModel.AddNewActivity.SupplementUsages.ClearWithAddRange(supplementData.SupplementUsages);
                                }
                                catch (Exception ex)
                                {
                                    // A failure is reported, not rethrown, so navigation goes on
                                    // with the entry left unchanged by this step.
                                    GlobalServices.Analytics.TrackError(ex, "VML.DisplayGlanceDetails", "AddNewSupplement-DeserializeSettings|" + glanceItem?.RelatedEvent?.ExtendedActivityData, true);
                                }
                            }
                            else if (glanceItem.DisplayDetailsMenuItem == ValidMenuItems.Illness)
                            {
                                try
                                {
                                    // Same as the supplement case, but for illness data and the
                                    // illness entry's medication usages.
                                    var illnessData = ContainerLocator.Container.Resolve<ISerializer>().Deserialize<IllnessExtendedEventData>(glanceItem.RelatedEvent.ExtendedActivityData);
                                    IllnessViewModel.AddNewActivity.MedicationUsages.ClearWithAddRange(illnessData.MedicationUsages);
                                }
                                catch (Exception ex)
                                {
                                    GlobalServices.Analytics.TrackError(ex, "VML.DisplayGlanceDetails", "AddNewIllnessMedication-DeserializeSettings|" + glanceItem?.RelatedEvent?.ExtendedActivityData, true);
                                }
                            }
                        }
                    }

                    await _navigationService.NavigateToAsync(menuItem.GoToPage);
                    break;
                case GlanceItemDetailActionEnum.ViewHistory:

                    // AllBabyCare and AllFeedings are handled here because GetViewModelForMenuItem
                    // has no case for them and would return null.
                    if (glanceItem.DisplayDetailsMenuItem == ValidMenuItems.AllBabyCare)
                    {
                        BabyCareMainViewModel.DisplayHistoryOnLoad = true;
                    }
                    else if(glanceItem.DisplayDetailsMenuItem == ValidMenuItems.AllFeedings)
                    {
                        this.AllFeedingsHistoryViewModel = null;                                                
                    }
                    else
                    {
                        var vm = GetViewModelForMenuItem(glanceItem.DisplayDetailsMenuItem);

                        if (vm == null)
                        {
                            // With no view model for the menu item, the method returns without
                            // navigating.
                            return;
                        }

                        vm.DisplayHistoryOnLoad = true;
                    }

                    await _navigationService.NavigateToAsync(menuItem.GoToPage);
                    break;
            }
        }

        #region Public Methods

        /// <summary>
        /// Maps a menu item to its activity view model by reading the matching property. Vaccines
        /// and ManualVaccine both give ManualVaccineViewModel. Any menu item without a case gives
        /// null, which callers must check.
        /// </summary>
        public IActivityViewModel GetViewModelForMenuItem(ValidMenuItems menuItem)
        {
            IActivityViewModel returnVal = null;
            switch (menuItem)
            {
                case ValidMenuItems.BottleFeeding:
                    returnVal = this.BottleFeedingViewModel;
                    break;
                case ValidMenuItems.BreastFeeding:
                    returnVal = this.BreastFeedingViewModel;
                    break;
                case ValidMenuItems.Diaper:
                    returnVal = this.DiaperChangeViewModel;
                    break;
                case ValidMenuItems.SolidFoodFeeding:
                    returnVal = this.SolidFoodFeedingViewModel;
                    break;
                case ValidMenuItems.Sleeping:
                    returnVal = this.SleepingViewModel;
                    break;
                case ValidMenuItems.Pumping:
                    returnVal = this.PumpingViewModel;
                    break;
                case ValidMenuItems.TummyTime:
                    returnVal = this.TummyTimeViewModel;
                    break;
                case ValidMenuItems.Crying:
                    returnVal = this.CryingViewModel;
                    break;
                case ValidMenuItems.Allergy:
                    returnVal = this.AllergyViewModel;
                    break;
                case ValidMenuItems.DoctorVisit:
                    returnVal = this.DoctorVisitViewModel;
                    break;
                case ValidMenuItems.Illness:
                    returnVal = this.IllnessViewModel;
                    break;
                case ValidMenuItems.Supplement:
                    returnVal = this.SupplementViewModel;
                    break;
                case ValidMenuItems.MedicineCabinet:
                    returnVal = this.MedicineCabinetViewModel;
                    break;
                case ValidMenuItems.ManualVaccine:
                    returnVal = this.ManualVaccineViewModel;
                    break;
                case ValidMenuItems.ManualVitalStat:
                    returnVal = this.ManualVitalStatViewModel;
                    break;
                case ValidMenuItems.Milestone:
                    returnVal = this.MilestoneViewModel;
                    break;
                case ValidMenuItems.Vaccines:
                    returnVal = ManualVaccineViewModel;
                    break;
                case ValidMenuItems.BathTime:
                    returnVal = BathTimeViewModel;
                    break;
                case ValidMenuItems.Massage:
                    returnVal = MassageViewModel;
                    break;
                case ValidMenuItems.NailClipping:
                    returnVal = NailClippingViewModel;
                    break;
                case ValidMenuItems.Playtime:
                    returnVal = PlaytimeViewModel;
                    break;
                case ValidMenuItems.OralCare:
                    returnVal = OralCareViewModel;
                    break;
                case ValidMenuItems.Outdoor:
                    returnVal = OutdoorViewModel;
                    break;
                case ValidMenuItems.Reading:
                    returnVal = ReadingViewModel;
                    break;
            }

            return returnVal;
        }

        #endregion //End Public Methods

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Handlers are invoked synchronously. If one throws, handlers after it in the delegate
        /// list are not called, and the exception is reported to analytics with the property name
        /// instead of reaching the caller.
        /// </summary>
        public void RaisePropertyChanged(string info)
        {
            try
            {
                PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(info));
            }
            catch (Exception ex)
            {
                GlobalServices.Analytics.TrackError(ex, "RaisePropertyChanged", info, true);
            }
        }

        #endregion
    }
}
