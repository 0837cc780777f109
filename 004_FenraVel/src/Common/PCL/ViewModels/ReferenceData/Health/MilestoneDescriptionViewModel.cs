/*
 * Milestone description reference data screen. Unlike its siblings, it seeds defaults from a fixed
 * list of 35 localized milestone names instead of one default list resource. LoadDefaultData runs
 * the base defaults and then starts LoadDefaultMilestones. That method saves each name not yet
 * present through the reference-data store on a background task, then appends the new records to
 * AllItems.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using FenraVel.Contracts.Services.Navigation;
using FenraVel.Contracts.Services.Stores.ApplicationSettings;
using FenraVel.Contracts.Services.Stores.ReferenceData;
using FenraVel.Models.ReferenceData.String;
using FenraVel.ViewModels.ReferenceData.Base;
using FenraVel.Resx.Shared.ReferenceData;
using FenraVel.Resx.Health.Milestone;
using FenraVel.Common.Services;

namespace FenraVel.Common.PCL.ViewModels.ReferenceData.Health
{
    public class MilestoneDescriptionViewModel : StringReferenceDataViewModel<MilestoneDescription>
    {

        /// <summary>
        /// Passes false as the third base argument, where every sibling reference data screen
        /// passes true.
        /// </summary>
        public MilestoneDescriptionViewModel(
            INavigationService navigationService,
            IReferenceDataStore<MilestoneDescription> referenceDataStore)
            : base(navigationService, referenceDataStore, false)
        {
            SelectManyInstructions = Locale_ReferenceData.MilestoneDescription_Select_Many;
            AddNewInsructions = Locale_ReferenceData.MilestoneDescription_Add_New;
            EditInstructions = Locale_ReferenceData.MilestoneDescription_Edit;
        }

        public override void LoadDefaultData()
        {
            base.LoadDefaultData();
            LoadDefaultMilestones();
        }

        /// <summary>
        /// Collects new records in a local list while the store writes run on a thread-pool task.
        /// After the await, it adds them to AllItems in one AddRange, so the background code only
        /// reads AllItems and never changes it.
        /// </summary>
        private async Task LoadDefaultMilestones()
        {
            var savedItems = new List<MilestoneDescription>();

            await Task.Run(() => 
            {
                // Read once inside the task and stamped on every saved milestone. A selected
                // family must be set before default loading reaches this point.
                var familyId = GlobalSettings.AppSettings.SelectedFamily.FamilyId;

                //first save to database
                foreach (var i in new List<string>
                    {
                        Locale_DefaultMilestones.M02FirstSmile,
                        Locale_DefaultMilestones.M02MoveHeadFromSideToSide,
                        Locale_DefaultMilestones.M02FollowObjects,

                        Locale_DefaultMilestones.M023StartsBabble,
                        Locale_DefaultMilestones.M023HoldHeadUp,
                        Locale_DefaultMilestones.M023MiniPushUps,

                        Locale_DefaultMilestones.M03FirstLaugh,

                        Locale_DefaultMilestones.M034HoldObjects,

                        Locale_DefaultMilestones.M035ReachesForObjects,

                        Locale_DefaultMilestones.M045ObjectsToMouth,

                        Locale_DefaultMilestones.M047FirstTooth,

                        Locale_DefaultMilestones.M046TummyToBackRoll,
                        Locale_DefaultMilestones.M046BackToTummyRoll,
                        Locale_DefaultMilestones.M046SleepAllNight,

                        Locale_DefaultMilestones.M05DiscoversHandAndFeet,

                        Locale_DefaultMilestones.M056SitsWithoutSupport,

                        Locale_DefaultMilestones.M057RecognizeOwnName,

                        Locale_DefaultMilestones.M06RecognizeVoices,
                        Locale_DefaultMilestones.M06RolledOver,
                        Locale_DefaultMilestones.M06StartsSolids,

                        Locale_DefaultMilestones.M068BlowsBubbles,

                        Locale_DefaultMilestones.M078PassObjectsBetweenHands,

                        Locale_DefaultMilestones.M08FirstWord,
                        Locale_DefaultMilestones.M08StartCrawling,
                        Locale_DefaultMilestones.M08SaidMama,
                        Locale_DefaultMilestones.M08SaidDada,

                        Locale_DefaultMilestones.M089StartClappingHands,

                        Locale_DefaultMilestones.M0810HoldBottle,

                        Locale_DefaultMilestones.M09StartWavingByeBye,

                        Locale_DefaultMilestones.M0912EatsFingerFood,
                        Locale_DefaultMilestones.M0912StartsPullingUp,

                        Locale_DefaultMilestones.M0917FirstSteps,

                        Locale_DefaultMilestones.M10DrinksFromACup,

                        Locale_DefaultMilestones.M12StandsAlone,

                        Locale_DefaultMilestones.M99FirstHaircut,
                    }
                    .Where(i => AllItems.All(r => r.Name.Trim() != i.Trim()))
                    .ToList())
                {
                    // Only names missing from AllItems get here. The Where compares trimmed names,
                    // so an existing " Tooth " blocks a default "Tooth". Entries of the default
                    // list are not checked against each other. ToList builds the filtered list
                    // before any save happens.
                    var r = new MilestoneDescription { Name = i, FamilyId = familyId };
                    // Each record is saved before it joins savedItems. If a save throws, the await
                    // rethrows it, so earlier saves stay stored and the AddRange below never adds
                    // them to AllItems.
                    _referenceDataStore.SaveItem(r);
                    savedItems.Add(r);
                }
            });

            AllItems.AddRange(savedItems);
        }
    }
}
