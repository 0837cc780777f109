/*
 * Exercises the shared validation of several models: each test breaks a rule, calls
 * ValidateEntity, checks HasErrors and the error text, then corrects the value and validates
 * again. Every check follows an explicit ValidateEntity call, so the tests do not depend on a
 * property setter validating again. The last test checks that CopyFrom gives the copy its own
 * interruption list, so an edit screen working on the copy leaves the source record alone.
 */
using System;
using System.Collections.ObjectModel;
using FenraVel.Models.DailyActivity;
using FenraVel.Models.Event;
using FenraVel.Models.Enums.Event;
using FenraVel.Models.Health;
using FenraVel.Models.Setting;
using Xunit;

namespace DalbeTro.Tests.Models
{
    /// <summary>
    /// Validation through the model base: a rule's error stands until the value is corrected, and
    /// the screens refuse to save while HasErrors is true.
    /// </summary>
    public class ModelValidationTests
    {
        [Fact]
        public void MissingNameBlocksSaveUntilCorrected()
        {
            var family = new Family();

            family.ValidateEntity();
            Assert.True(family.HasErrors);
            // A non-null string means the property has an error; the corrected case below expects
            // null.
            Assert.NotNull(family.GetPropertyErrorsAsString(nameof(Family.Name), "Name"));

            family.Name = "Home";
            family.ValidateEntity();
            Assert.False(family.HasErrors);
            Assert.Null(family.GetPropertyErrorsAsString(nameof(Family.Name), "Name"));
        }

        [Fact]
        public void BadlyFormedEmailIsReportedAndClearedWhenFixed()
        {
            // "ann-at-example" has no @, so the email rule fails while the name is present.
            var user = new User { Name = "Ann", Email = "ann-at-example" };

            user.ValidateEntity();
            Assert.True(user.HasErrors);
            Assert.NotNull(user.GetPropertyErrorsAsString(nameof(User.Email), "Email"));

            user.Email = "ann@example.com";
            user.ValidateEntity();
            Assert.False(user.HasErrors);
        }

        [Fact]
        public void EachBrokenRuleOfAnEventIsListed()
        {
            var reminderEvent = new Event
            {
                Type = EventType.Recurring,
                FrequencyMinutes = 10,
                ActiveDayTimeIntervals = new ObservableCollection<DayTimeInterval>()
            };

            // A recurring event with a 10-minute frequency and no active day intervals breaks two
            // rules, and both messages are expected in the joined text.
            reminderEvent.ValidateEntity();

            Assert.True(reminderEvent.HasErrors);
            var all = reminderEvent.GetAllErrorsAsString();
            Assert.Contains(FenraVel.Resx.ModelValidation.Event.Locale_Validation_Event.Recurring_Min_Interval_Not_Satisfied, all);
            Assert.Contains(FenraVel.Resx.ModelValidation.Event.Locale_Validation_Event.Recurring_No_Days_Selected, all);
        }

        [Fact]
        public void MedicationUsageWithoutMedicationIsInvalid()
        {
            // Amount and type are set, and setting the medication alone clears the errors, so it
            // is the one rule left broken.
            var usage = new MedicationUsage { DosageAmount = 2.5m, DosageType = "ml" };

            usage.ValidateEntity();
            Assert.True(usage.HasErrors);

            usage.Medication = "Paracetamol";
            usage.ValidateEntity();
            Assert.False(usage.HasErrors);
        }

        [Fact]
        public void EditCopyLeavesTheSourceUnchanged()
        {
            var source = new Sleeping { OccurredDate = new DateTime(2026, 1, 3, 21, 0, 0), Comment = "night" };
            source.Interruptions.Add(new SleepingInterruption
            {
                Began = new DateTime(2026, 1, 4, 1, 0, 0),
                Ended = new DateTime(2026, 1, 4, 1, 20, 0)
            });

            var copy = new Sleeping();
            copy.CopyFrom(source);
            // Clearing the copy's list leaves the source's single interruption in place, so the
            // two records do not share the collection.
            copy.Interruptions.Clear();
            copy.Comment = "edited";

            Assert.Single(source.Interruptions);
            Assert.Equal("night", source.Comment);
            Assert.Equal(source.OccurredDate, copy.OccurredDate);
        }
    }
}
