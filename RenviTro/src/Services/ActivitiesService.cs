/*
 * Turns a pending timecard's activities and selected meals into a flat, numbered list of
 * activities, one per meal. Meals are first grouped under the activity whose display range
 * contains their start, and the groups are sorted by start time. Activities are then created in
 * that order and patched in a second pass with meal times and split points. The second pass finds
 * each record purely by position, so both passes must walk the same sorted list in the same order.
 */
using RenviTro.Services.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using RenviTro.Models;

namespace RenviTro.Services
{
    public class ActivitiesService : IActivitiesService
    {
        public ActivitiesService()
        {
        }

        /// <summary>
        /// Overwrites timecard.Activity and returns the same timecard instance.
        /// </summary>
        public PendingTimecard CreateTimeEntryActivity(Models.PendingTimecard timecard)
        {
            List<MealActivity> mealActivities = GetMealActivities(timecard);
            return CreateActivities(mealActivities, timecard);
        }

        Models.PendingTimecard CreateActivities(List<MealActivity> mealActivities, Models.PendingTimecard timecard)
        {

            // Create list of activities
            timecard.Activity = new List<Activity>();
            // IDs start at 1 and rise by one per created activity across all groups, e.g. groups
            // with 0, 2 and 1 meals yield IDs 1, 2, 3 and 4.
            int counter = 1;
            foreach (var mealActivity in mealActivities)
            {
                // An activity with no meals still produces exactly one record, so it is never
                // dropped.
                if (mealActivity.Meals.Count == 0)
                {
                    var activity = new Activity(mealActivity) { ActivityId = counter };
                    timecard.Activity.Add(activity);
                    counter++;
                }
                else
                {
                    foreach (var meal in mealActivity.Meals)
                    {
                        var activity = new Activity(mealActivity) { ActivityId = counter };
                        timecard.Activity.Add(activity);
                        counter++;
                    }
                }
            }

            return UpdateActivities(mealActivities, timecard);
        }

        /// <summary>
        /// The index advances by one for a meal-less group and by one per meal otherwise. This is
        /// the same count the creation pass used, which keeps the index aligned with
        /// timecard.Activity.
        /// </summary>
        Models.PendingTimecard UpdateActivities(List<MealActivity> mealActivities, Models.PendingTimecard timecard)
        {
            int actCounter = 0;
            foreach (var mealActivity in mealActivities)
            {
                if (mealActivity.Meals.Count == 0)
                {
                    actCounter++;
                    continue;
                }

                for (int a = 0; a < mealActivity.Meals.Count; a++)
                {
                    // Between consecutive meals of one activity, the activity is cut at the
                    // midpoint of the gap. The earlier record ends and the later one starts there.
                    // This reads EndMeal even when the meal has no meal time.
                    if (a + 1 < mealActivity.Meals.Count)
                    {
                        var nextStart = mealActivity.Meals[a + 1].StartMeal.Value;
                        var currentEnd = mealActivity.Meals[a].EndMeal.Value;
                        var splitTime = GetSplitTime(currentEnd, nextStart);

                        // Times are stored as DateTime.ToString text, so their format follows the
                        // current culture.
                        timecard.Activity[actCounter].EndDateTime = splitTime.ToString();
                        timecard.Activity[actCounter + 1].StartDateTime = splitTime.ToString();
                    }

                    // Length in minutes is rounded from the exact span, e.g. 12:00 to 12:30 gives
                    // 30. Without a meal time, the end is set to the start and the length to 0.
                    if (mealActivity.Meals[a].HasMealTime)
                    {
                        timecard.Activity[actCounter].MealEndDateTime = mealActivity.Meals[a].EndMeal.Value;
                        timecard.Activity[actCounter].MealLength = Convert.ToInt32((mealActivity.Meals[a].EndMeal.Value -
                                                                               mealActivity.Meals[a].StartMeal.Value).TotalMinutes);
                    }
                    else
                    {
                        timecard.Activity[actCounter].MealEndDateTime = mealActivity.Meals[a].StartMeal.Value;
                        timecard.Activity[actCounter].MealLength = 0;
                    }

                    timecard.Activity[actCounter].MealStartDateTime = mealActivity.Meals[a].StartMeal.Value;
                    timecard.Activity[actCounter].MealOptionDecodeValueID = mealActivity.Meals[a].DecodeId;
                    actCounter++;
                }
            }

            return timecard;
        }

        /// <summary>
        /// Tick difference is integer-halved, e.g. end 12:30 and start 14:30 give 13:30. If start
        /// precedes end, the offset is negative.
        /// </summary>
        DateTime GetSplitTime(DateTime end, DateTime start)
        {
            return end.Add(new TimeSpan((start.Ticks - end.Ticks) / 2));
        }

        List<MealActivity> GetMealActivities(Models.PendingTimecard timecard)
        {
            List<MealActivity> mealActivities = new List<MealActivity>();
            // Clone list of activities w/ date ranges
            foreach (var activity in timecard.PendingActivity)
            {
                MealActivity objToAdd = new MealActivity(activity);

                foreach (var meal in timecard.SelectedMealOptions)
                {
                    // Both bounds are exclusive, so a meal starting exactly at an activity's start
                    // or end is not attached to it. A meal inside overlapping ranges is attached
                    // to each of them.
                    if (meal.StartMeal.Value > activity.StartDateTimeDisplay &&
                        meal.StartMeal.Value < activity.EndDateTimeDisplay)
                    {
                        //Activities that have a meal in them
                        objToAdd.Meals.Add(meal);
                    }
                }
                mealActivities.Add(objToAdd);
            }
            // Sorting needs every StartDateTimeDisplay to have a value; .Value throws otherwise.
            mealActivities.Sort(new Comparison<MealActivity>((m1, m2) => DateTime.Compare(m1.StartDateTimeDisplay.Value, m2.StartDateTimeDisplay.Value)));
            return mealActivities;
        }
    }
}
