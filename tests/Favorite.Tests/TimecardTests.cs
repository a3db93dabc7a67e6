using System;
using System.Collections.Generic;
using Favorite.BeldeRix.ViewModels;
using RenviTro.Models;
using RenviTro.Services;
using RenviTro.ViewModels;
using Xunit;

namespace Favorite.Tests
{
    /// <summary>
    /// Timecards: the rules the edit, meal-break and submit screens rest on, through the app's own
    /// classes.
    /// </summary>
    public class TimecardTests
    {
        private static readonly DateTime Day = new DateTime(2026, 3, 5);

        private static Activity Shift(int startHour, int endHour) => new Activity
        {
            StartDateTime = Day.AddHours(startHour).ToString(),
            EndDateTime = Day.AddHours(endHour).ToString()
        };

        [Fact]
        public void EndBeforeStartIsTheNextDayAndPassingFourHoursSetsAMeal()
        {
            var row = new EditTimecardActivityViewModel(Shift(19, 21), new List<Area>(), new List<CostCenter>(), false, false);
            Assert.False(row.ShowMealOptions);

            row.EndTime = new TimeSpan(6, 0, 0);

            Assert.Equal(Day.AddDays(1).AddHours(6), row.EndDate);
            Assert.True(row.ShowMealOptions);
            Assert.Equal("30m", row.MealDuration);
            Assert.Equal(TimeSpan.FromHours(10.5), row.Hours);
        }

        [Fact]
        public void MealOutsideTheShiftIsRefusedWithItsReason()
        {
            var taken = new MealOptionItem(4001, 40, 1, "Meal break taken")
            {
                StartMealTime = new TimeSpan(20, 0, 0),
                EndMealTime = new TimeSpan(20, 30, 0)
            };
            var shifts = new List<ShifDateTime> { new ShifDateTime { Start = Day.AddHours(7), End = Day.AddHours(19) } };
            var meal = new MealOptionViewModel(new List<MealOptionItem> { taken }, taken, () => shifts, _ => false, null);

            Assert.False(meal.IsValidate);
            Assert.Contains("start within the shift", meal.AlertInfo);

            meal.StartMealTime = new TimeSpan(12, 0, 0);
            meal.EndMealTime = new TimeSpan(12, 30, 0);

            Assert.True(meal.IsValidate);
            Assert.Equal(Day.AddHours(12), taken.StartMeal);
            Assert.Equal(Day.AddHours(12.5), taken.EndMeal);
        }

        [Fact]
        public void RecordedMealLandsInItsActivity()
        {
            var timecard = new PendingTimecard();
            timecard.PendingActivity.Add(Shift(7, 19));
            timecard.SelectedMealOptions = new List<MealOptionItem>
            {
                new MealOptionItem(4001, 40, 1, "Meal break taken") { StartMeal = Day.AddHours(12), EndMeal = Day.AddHours(12.5) }
            };

            timecard = new ActivitiesService().CreateTimeEntryActivity(timecard);

            var activity = Assert.Single(timecard.Activity);
            Assert.Equal(30, activity.MealLength);
            Assert.Equal(1, activity.MealOptionDecodeValueID);
            Assert.Equal(Day.AddHours(12), activity.MealStartDateTime);
        }
    }
}
