/*
 * Runs a multi-step prompt that compares the children named in a family share with the owner
 * family's own active children, and lets the user inactivate some of their own before joining.
 * PrepData must be awaited first: it stores the share, loads the shared child names and the
 * inviter name, builds a selectable list of the owner's active children, fills each one's activity
 * count and then sets the first instructions. ButtonActionCommand moves PromptLevel on to the
 * second or has-activities step, or leaves the page and sends a
 * DupChildJoinOptionsCompletedMessage. That message carries true after a "different" answer or an
 * inactivation, and false after a cancel or contact-us. Inactivation and its revert change and
 * save the children held in GlobalSettings.AppSettings, and every step is reported as a
 * "JoinFamily" analytics event.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using FenraVel.Common.PCL.Contracts.Services.Stores;
using FenraVel.Common.PCL.Models.Setting.Sharing;
using FenraVel.Common.PCL.ViewModels.Messages;
using FenraVel.Common.PCL.ViewModels.Base;
using FenraVel.Common.Services;
using FenraVel.Contracts.Services.Navigation;
using FenraVel.Contracts.Services.Notification;
using FenraVel.Models.Setting;
using FenraVel.Resx.Settings.Sharing;
using FenraVel.Resx.Shared;
using FenraVel.ViewModels;
using FenraVel.ViewModels.Base;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
namespace FenraVel.Common.PCL.ViewModels.Settings.Sharing
{
    public class DupChildJoinOptionsViewModel : BrimebexViewModelBase
    {
	    /// <summary>
	    /// In this class it is used only to look up each child's activity count.
	    /// </summary>
	    private readonly ViewModelLocator _locator;

        /// <summary>
        /// Set by PrepData; SendEmail reads its Id and InviteCode, so it needs PrepData to have
        /// run.
        /// </summary>
        private FamilyShare _share;

        public DupChildJoinOptionsViewModel(INavigationService navigationService, ViewModelLocator locator) : base(navigationService) {
			_locator = locator;
        }

        /// <summary>
        /// Shared child names from the registration service. The setter compares by reference, so
        /// only assigning a different list raises a change; changing items inside the list does
        /// not.
        /// </summary>
        private List<string> _childrenToBeShared;
        public List<string> ChildrenToBeShared {
            get { return _childrenToBeShared; }
            set {
                if (value == _childrenToBeShared) { return; }
                _childrenToBeShared = value;
                RaisePropertyChanged(() => ChildrenToBeShared);
            }
        }

        /// <summary>
        /// A snapshot of the owner family's non-inactive children taken in PrepData, wrapped so
        /// each can carry a Selected flag and an activity count.
        /// </summary>
        private List<SelectableChildWithCount> _selectableExistingActiveChildren;
        public List<SelectableChildWithCount> SelectableExistingActiveChildren {
            get { return _selectableExistingActiveChildren; }
            set {
                if (value == _selectableExistingActiveChildren) { return; }
                _selectableExistingActiveChildren = value;
                RaisePropertyChanged(() => SelectableExistingActiveChildren);
            }
        }
        
        private string _firstInstructions;
        public string FirstInstructions {
            get { return _firstInstructions; }
            set {
                if (value == _firstInstructions) { return; }
                _firstInstructions = value;
                RaisePropertyChanged(() => FirstInstructions);
            }
        }

        private string _secondInstructions;
        public string SecondInstructions {
            get { return _secondInstructions; }
            set {
                if (value == _secondInstructions) { return; }
                _secondInstructions = value;
                RaisePropertyChanged(() => SecondInstructions);
            }
        }

        private string _instructionsHasActivities;
        public string InstructionsHasActivities {
            get { return _instructionsHasActivities; }
            set {
                if (value == _instructionsHasActivities) { return; }
                _instructionsHasActivities = value;
                RaisePropertyChanged(() => InstructionsHasActivities);
            }
        }

        /// <summary>
        /// TrackAnalytics reads the backing field, so each event records the level current when it
        /// fires. For example, after SingleFirstYesSame the event is logged with "Second" because
        /// DisplaySecondInstructions runs first.
        /// </summary>
        private PromptLevelEnum _promptLevel;
        public PromptLevelEnum PromptLevel
        {
            get { return _promptLevel; }
            set
            {
                if (value == _promptLevel) {return;}
                _promptLevel = value;
                RaisePropertyChanged(() => PromptLevel);
            }
        }

        /// <summary>
        /// These are plain auto properties that raise no change notification;
        /// RefreshHelperProperties fills them before the instruction text is built from them.
        /// </summary>
        public bool IsSingleChild { get; set; }

        public string InviterName { get; set; }
        public string InviterBabyNames { get; set; }
        public string ExistingActiveChildrenAsString { get; set; }

        /// <summary>
        /// These flags are set here but not read in this class. WasActionTaken is set on the
        /// "different", cancel and inactivation exits.
        /// </summary>
        public bool WasPrepped { get; set; }
        public bool WasChildInactivated { get; set; }
        public bool WasActionTaken { get; set; }

        /// <summary>
        /// The order matters: the helper strings need both lists, and the instructions and the
        /// first analytics event need those helpers.
        /// </summary>
        public async Task PrepData(FamilyShare share) {
            _share = share;

            var childrenToBeShared = await GlobalServices.RegistrationService.GetChildrenForFamilyShare(share.Id);
            ChildrenToBeShared = childrenToBeShared;

            var inviterName = await GlobalServices.RegistrationService.GetInviterUserName(share.Id);
            InviterName = inviterName;

            var familyToJoin = GlobalSettings.AppSettings.OwnerOfFamily;
            // Only children whose IsInactive is false are offered, so a child that is already
            // inactive can't be chosen again.
            SelectableExistingActiveChildren = familyToJoin.Children
                .Where(c => !c.IsInactive)
                .Select(c => new SelectableChildWithCount(c))
                .ToList();

            // The cast selects the Task.Run(Action) overload. The counts are filled on a worker
            // thread, and the await makes sure every ActivityCount is set before any button
            // decision reads it.
            await Task.Run((Action)RefreshSelectedChildrenWithActivities);

            RefreshHelperProperties();
            DisplayInitialInstructions();

            WasPrepped = true;

            TrackAnalytics("DisplayPrompt");
        }

        /// <summary>
        /// Joins the names one per line; for example, shared ["Ana","Ben"] gives "Ana" and "Ben" on
        /// separate lines.
        /// </summary>
        private void RefreshHelperProperties() {
            InviterBabyNames = String.Join(Environment.NewLine, ChildrenToBeShared);

            ExistingActiveChildrenAsString = String.Join(Environment.NewLine, SelectableExistingActiveChildren.Select(c => c.Item.Name));

            // This is true only for exactly one shared and one owned active child. One shared and
            // two owned gives false, so the multiple-child texts and buttons apply.
            IsSingleChild = ChildrenToBeShared.Count == 1 && SelectableExistingActiveChildren.Count == 1;

            if (IsSingleChild) {
                // Preselecting means a single-child inactivation acts on that child without a
                // separate selection step.
                SelectableExistingActiveChildren[0].Selected = true;    //preselect
            }
        }
        
        /// <summary>
        /// The same three arguments (inviter, shared names, owned names) go into whichever resource
        /// format matches the single or multiple case.
        /// </summary>
        private void DisplayInitialInstructions() {
            if (IsSingleChild) {
                FirstInstructions = String.Format(Locale_DupChildJoinOptions.Single_Initial_Instructions_ConfirmBabyName, InviterName, InviterBabyNames,
                                                ExistingActiveChildrenAsString);
            } else {
                FirstInstructions = String.Format(Locale_DupChildJoinOptions.Multiple_Initial_Instructions_ConfirmBabyName, InviterName, InviterBabyNames,
                                                ExistingActiveChildrenAsString);
            }
        }

        /// <summary>
        /// Only the two "yes" buttons set text. Any other value leaves SecondInstructions unchanged
        /// but still moves the prompt to Second.
        /// </summary>
        private void DisplaySecondInstructions(PromptButtonTypeEnum buttonType) {
            switch (buttonType) {
                case PromptButtonTypeEnum.SingleFirstYesSame:
                    SecondInstructions = String.Format(Locale_DupChildJoinOptions.Single_Secondary_Instructions_Main, InviterBabyNames, InviterName);
                    break;
                case PromptButtonTypeEnum.MultipleFirstYesSomeOrAllSame:
                    SecondInstructions = String.Format(Locale_DupChildJoinOptions.Multiple_Secondary_Instructions_Main, InviterName);
                    break;
            }

            PromptLevel = PromptLevelEnum.Second;
        }

        /// <summary>
        /// The list names only children that are selected and have at least one activity.
        /// </summary>
        private void DisplayHasActivitiesMessage() {
            var selectedList = GetExistingSelectedChildrenAsString();

            InstructionsHasActivities = String.Format(Locale_DupChildJoinOptions.Instructions_HasActivities, selectedList);

            PromptLevel = PromptLevelEnum.HasActivities;
        }

        private RelayCommand<PromptButtonTypeEnum> _buttonActionCommand;
        public RelayCommand<PromptButtonTypeEnum> ButtonActionCommand {
            get {
                // The command is created once, on first access. The lambda starts
                // ExecuteButtonAction without awaiting it, so the command returns at its first
                // await.
                return _buttonActionCommand ?? (_buttonActionCommand = new RelayCommand<PromptButtonTypeEnum>(a => ExecuteButtonAction(a)));
            }
        }

        /// <summary>
        /// Handles one button press, then logs an event named after the button. The ActivityCount
        /// entry added in the inactivation branch replaces the app-wide count in TrackAnalytics.
        /// </summary>
        private async Task ExecuteButtonAction(PromptButtonTypeEnum buttonType)
        {
            var analyticsProperties = new Dictionary<string, string>();

            switch (buttonType)
            {
                case PromptButtonTypeEnum.SingleFirstNoDifferent:
                case PromptButtonTypeEnum.MultipleFirstNoDifferent:

                    WasActionTaken = true;

                    // GoBack is awaited before the message is sent, so listeners run after this
                    // page has been left.
                    await _navigationService.GoBack();
                    Messenger.Default.Send(new DupChildJoinOptionsCompletedMessage(true));
                    break;
                
                case PromptButtonTypeEnum.SingleSecondCancel:
                case PromptButtonTypeEnum.MultipleSecondCancel:
                case PromptButtonTypeEnum.HasActivitiesCancel:

                    WasActionTaken = true;

                    await _navigationService.GoBack();
                    Messenger.Default.Send(new DupChildJoinOptionsCompletedMessage(false));
                    break;
                
                case PromptButtonTypeEnum.SingleFirstYesSame:
                case PromptButtonTypeEnum.MultipleFirstYesSomeOrAllSame:
                    // Stays on the page and only advances the prompt; the user's selection is kept
                    // for the next step.
                    DisplaySecondInstructions(buttonType);
                    break;
                
                case PromptButtonTypeEnum.SingleSecondInactivateChildProfile:
                case PromptButtonTypeEnum.MultipleSecondInactivateChildProfile:

                    // Any selected child with activities switches to the warning step instead of
                    // inactivating. For example, selected counts 0 and 3 show the warning and log
                    // ActivityCount "3".
                    var hasActivities = SelectableExistingActiveChildren.Any(i => i.Selected && i.ActivityCount > 0);

                    if (hasActivities) {
                        DisplayHasActivitiesMessage();

                        analyticsProperties.Add("ActivityCount", SelectableExistingActiveChildren.Where(i => i.Selected).Sum(i => i.ActivityCount).ToString());
                    }
                    else {
                        await InactivateSelectedChildren();
                    }
                    break;

                case PromptButtonTypeEnum.HasActivitiesContactUsFirst:
                    //Exit screen - no action taken

                    await _navigationService.GoBack();
                    Messenger.Default.Send(new DupChildJoinOptionsCompletedMessage(false));

                    // SendEmail reads only fields of this view model, which remain set after
                    // navigating back.
                    SendEmail(); //take care when moving this up. there's a nav back before it
                    break;
                
                // The user confirmed the warning, so the children are inactivated even though they
                // have activities.
                case PromptButtonTypeEnum.HasActivitiesInactiveAndJoin:
                    await InactivateSelectedChildren();
                    break;
            }
            TrackAnalytics(buttonType.ToString(), analyticsProperties);
        }
        
        private void RefreshSelectedChildrenWithActivities() {
            // When settings are not initialized, every count stays at 0, so no child counts as
            // having activities and inactivation skips the warning.
            if (!GlobalSettings.IsInitialized) { return; }
            
            foreach (var item in SelectableExistingActiveChildren) {
                var child = item.Item;
                var count = _locator.GetActivityCountForChild(child.ChildId, child.FamilyId);

                item.ActivityCount = count;
            }
        }

        /// <summary>
        /// With nothing selected, it shows a notice and returns while staying on the page, and no
        /// flags change.
        /// </summary>
        private async Task InactivateSelectedChildren() {
            List<Child> selectedChildren = SelectableExistingActiveChildren.Where(i => i.Selected).Select(i => i.Item).ToList();

            if (selectedChildren.Count == 0) {
                await GlobalServices.NotificationService.DisplayMessageWithPromptAsync(Locale_DupChildJoinOptions.Notification_NoChildSeleted_Caption, Locale_DupChildJoinOptions.Notification_NoChildSelected_Message, Locale_Shared.OkButtonLabel);
                TrackAnalytics("NoChildrenSelectedForInactivation");
                return;
            }

            var appSettings = GlobalSettings.AppSettings;
            
            foreach (var selectedChild in selectedChildren) {
                // Matches by ChildId against the owner family held in settings; First throws if no
                // child matches.
                var ownedChild = appSettings.OwnerOfFamily.Children.First(c => c.ChildId == selectedChild.ChildId);
                ownedChild.IsInactive = true;
                // The update time uses local time.
                ownedChild.LastUpdatedOn = DateTime.Now;
            }

            TrackAnalytics("InactivatedChild", new Dictionary<string, string> {
                { "ChildrenInactivated", selectedChildren.Count.ToString() }
            });
            // Saved before the selected child is switched, so the inactivation is stored even if
            // the switch fails.
            appSettings.SaveUserAccount();

            //switch selected child if we are affected
            var ownedFamilies = appSettings.UserAccount.Families;
            // Picks the first non-inactive child in family and list order, skipping null families,
            // lists and children. If Families is null the result is null and the selection is
            // cleared.
            var oldestActiveChild = ownedFamilies?.Where(f => f?.Children != null)
                                                .SelectMany(f => f.Children)
                                                .FirstOrDefault(c => c != null && !c.IsInactive);
            if (oldestActiveChild != null) {
                var newFamily = ownedFamilies.FirstOrDefault(f => f?.FamilyId == oldestActiveChild.FamilyId);
                await appSettings.SwitchSelectedChildAndFamily(oldestActiveChild, newFamily);
            }
            else {
                // When no active child is left in any family, the selected child and family are
                // cleared.
                appSettings.SelectedChild = null;
                appSettings.SelectedFamily = null;
            }

            // The flags are set before navigating and messaging, so anything that handles the
            // message sees them.
            WasActionTaken = true;
            WasChildInactivated = true;

            await _navigationService.GoBack();
            Messenger.Default.Send(new DupChildJoinOptionsCompletedMessage(true));
        }

        /// <summary>
        /// Reverses only IsInactive for the children still marked Selected. It does not restore
        /// LastUpdatedOn or the previous selected child and family.
        /// </summary>
        public void RevertChildInactivation() {

            var selectedChildren = SelectableExistingActiveChildren.Where(i => i.Selected).Select(i => i.Item).ToList();
            foreach (var selectedChild in selectedChildren) {
                var ownedChild = GlobalSettings.AppSettings.OwnerOfFamily.Children.First(c => c.ChildId == selectedChild.ChildId);
                ownedChild.IsInactive = false;
            }

            TrackAnalytics("RevertChildInactivation", new Dictionary<string, string> {
                { "ActivatedChildren", selectedChildren.Count.ToString() }
            });
            GlobalSettings.AppSettings.SaveUserAccount();

            WasChildInactivated = false;
        }

        /// <summary>
        /// The subject adds the first five characters of the share Id in "D" format; an Id
        /// beginning "1a2b3c4d-" gives "1a2b3".
        /// </summary>
        private void SendEmail() {
            var childrenWithActivity = SelectableExistingActiveChildren.Where(i => i.Selected && i.ActivityCount > 0);

            var subject = Locale_DupChildJoinOptions.ContactUs_Subject + " - " + _share.Id.ToString("D").Substring(0, 5);

            // The body gets the selected names with activities, the invite code, and the
            // five-character ChildId prefixes of those children, separated by spaces.
            var body = String.Format(Locale_DupChildJoinOptions.ContactUs_Body,
                GetExistingSelectedChildrenAsString(), _share.InviteCode,
                String.Join(" ", childrenWithActivity.Select(s => s.Item.ChildId.ToString("D").Substring(0, 5))));

            GlobalServices.CommunicationService.OpenNativeEmail("care@helpdesk.example", subject, body, null);

            TrackAnalytics("ContactUs");
        }
        
        /// <summary>
        /// Selected children with no activities are left out; for example, Ana (4) and Ben (0) both
        /// selected give "Ana".
        /// </summary>
        private string GetExistingSelectedChildrenAsString() {
            var childrenWithActivity = SelectableExistingActiveChildren.Where(i => i.Selected && i.ActivityCount > 0);
            var existingSelectedChildrenAsString = string.Join(", ", childrenWithActivity.Select(s => s.Item.Name));
            return existingSelectedChildrenAsString;
        }

        /// <summary>
        /// The base properties need both lists to be non-null, so this can run only after PrepData
        /// has set them. Caller properties are merged over them by key.
        /// </summary>
        private void TrackAnalytics(string action, Dictionary<string, string> properties = null)
        {
	        var appSettings = GlobalSettings.AppSettings;
            var props = new Dictionary<string, string> {
                { "Prompt", _promptLevel.ToString() },
                { "ActivityCount", appSettings.MarketingAnalytics.ActivitiesRecordedCount.ToString() },
                { "DaysOfUsage", (DateTime.Now - appSettings.UserAccount.CreatedOn).Days.ToString(CultureInfo.InvariantCulture) },
                { "OwnedChildCount", SelectableExistingActiveChildren.Count.ToString() },
                { "SharedChildCount", ChildrenToBeShared.Count.ToString() },
            };
            
            if (properties != null) {
                //overwrites internal properties if they share the same name, goal is to avoid accidentally sending "duplicate key" exceptions
                foreach (KeyValuePair<string, string> pair in properties) {
                    if (props.ContainsKey(pair.Key)) {
                        props[pair.Key] = pair.Value;
                    }
                    else {
                        props.Add(pair.Key, pair.Value);
                    }
                }
            }

            GlobalServices.Analytics.TrackEvent("JoinFamily", action, props);
        }
    }

    /// <summary>
    /// Adds an activity count to a selectable child; the setter raises a change only when the value
    /// differs.
    /// </summary>
    public class SelectableChildWithCount : SelectableItem<Child> {

        private int _activityCount;
        public int ActivityCount {
            get { return _activityCount; }
            set {
                if (value == _activityCount) { return; }
                _activityCount = value;
                OnPropertyChanged("ActivityCount");
            }
        }
        public SelectableChildWithCount(Child item) : base(item) {}
    }
}
