/*
 * Holds the activities loaded for one report, both as one mixed list and as read-only collections
 * per activity type. LoadData must run before any member is read, because it sets every
 * collection. The chart generators filter Activities by date, and IsAnyData tells whether the
 * report has anything to show. When there are activities, Start is replaced by the earliest
 * activity date.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

using FenraVel.Common.Helpers;
using FenraVel.Contracts.Models.Activity;
using FenraVel.Models.DailyActivity;
using FenraVel.Models.Health;
using FenraVel.Models.Setting.Reporting;
using FenraVel.Models.Enums.Reporting;

namespace FenraVel.Common.PCL.ViewModels.Reporting.Data
{
    public class ReportData
    {
        public DateTime Start { get; private set; }

        public DateTime End { get; set; }

        public List<IActivity> Activities { get; private set; }

        public ReadOnlyCollection<BottleFeeding> BottleFeedings { get; private set; }

        public ReadOnlyCollection<BreastFeeding> BreastFeedings { get; private set; }

        public ReadOnlyCollection<Crying> Cryings { get; private set; }

        public ReadOnlyCollection<DiaperChange> DiaperChanges { get; private set; }

        public ReadOnlyCollection<Pumping> Pumpings { get; private set; }

        public ReadOnlyCollection<Sleeping> Sleepings { get; private set; }

        public ReadOnlyCollection<SolidFoodFeeding> SolidFoodFeedings { get; private set; }

        public ReadOnlyCollection<TummyTime> TummyTimes { get; private set; }

        public ReadOnlyCollection<Supplement> Supplements { get; set; }

        public ReadOnlyCollection<Illness> Illnesses { get; set; }


        public void LoadData(List<IActivity> activities, DateTime start, DateTime end, FamilyReportCalcSettings familyReportCalcSettings)
        {
            // The caller's list is stored itself, not copied, so later changes to it show through
            // Activities and IsAnyData.
            this.Activities = activities;

            //calculate the minimum date from the activities; depending on the settings, sleeps use their end date.
            this.Start = start;
            // The passed start is kept only when there are no activities. This guard also stops
            // Min from throwing on an empty list.
            if (activities.Count > 0)
            {
                // With StartDayTotal a Sleeping contributes its EndedAt date and every other
                // activity its OccurredDate date. For example, a 22:00 Monday to 06:00 Tuesday
                // sleep gives Tuesday. Times are dropped, so this Start has no time part.
                if (familyReportCalcSettings.CalculateOvernightSleepSessionMethod == CalculateOvernightSleepSessionMethodEnum.StartDayTotal)
                {
                    this.Start = activities.Min(
                        a =>
                            {
                                Sleeping s = a as Sleeping;
                                return s == null ? a.OccurredDate.Date : s.EndedAt.Date;
                            });
                }
                else
                {
                    //just occurred date
                    this.Start = activities.Min(a => a.OccurredDate.Date);
                }
            }


            // End is stored as given and never derived from the activities.
            this.End = end;

            // Each collection is filtered from the same list by runtime type, so an activity
            // appears in every collection whose type it matches.
            this.BottleFeedings = activities.OfType<BottleFeeding>().AsReadOnly();
            this.BreastFeedings = activities.OfType<BreastFeeding>().AsReadOnly();
            this.Cryings = activities.OfType<Crying>().AsReadOnly();
            this.DiaperChanges = activities.OfType<DiaperChange>().AsReadOnly();
            this.Pumpings = activities.OfType<Pumping>().AsReadOnly();
            this.Sleepings = activities.OfType<Sleeping>().AsReadOnly();
            this.SolidFoodFeedings = activities.OfType<SolidFoodFeeding>().AsReadOnly();
            this.TummyTimes = activities.OfType<TummyTime>().AsReadOnly();
            this.Supplements = activities.OfType<Supplement>().AsReadOnly();
            this.Illnesses = activities.OfType<Illness>().AsReadOnly();
        }

        /// <summary>
        /// Is there any activity data for the current report
        /// </summary>
        public bool IsAnyData()
        {
            // Reads Activities directly, so LoadData must come first. It returns true even when no
            // activity falls between Start and End, because Activities is never filtered by date.
            return Activities.Any();
        }
    }
}
