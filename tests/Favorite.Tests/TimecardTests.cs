/*
 * Tests the timecard screens in two ways. The first group drives a logged-in DeviceSession from
 * the calendar: Tap finds a day's numbered calendar row, OnTheCalendar starts and logs in the
 * session (optionally after changing the Store), and Open taps the row. The second group builds
 * EditTimecardActivityViewModel, MealOptionViewModel and ActivitiesService directly on a fixed Day
 * and checks the time rules behind those screens. The UI tests need seeded shifts yesterday and
 * three days ago that have no timecard yet, and each one disposes its session through using.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Favorite.BeldeRix.ViewModels;
using RenviTro.Models;
using RenviTro.Services;
using RenviTro.ViewModels;
using StaffingApiServer;
using Xunit;

namespace Favorite.Tests
{
    /// <summary>
    /// Timecards: editing the activities, meal and rest breaks, review, disclosure, the
    /// employee's and the supervisor's signatures and the submit, on the phone stand-in as a user
    /// does them; then the rules those screens rest on, through the app's own classes.
    /// </summary>
    [Collection(DeviceSession.Collection)]
    public class TimecardTests
    {
        /// <summary>
        /// A fixed date keeps the view-model tests independent of today; Day.AddHours gives exact
        /// instants such as 12:00 on that date.
        /// </summary>
        private static readonly DateTime Day = new DateTime(2026, 3, 5);

        // Yesterday's and three days ago's seeded shifts at Prairie Memorial Hospital (07:00-19:00)
        // have no timecard yet.
        private static DateTime Yesterday => DateTime.Today.AddDays(-1);

        private static string Tap(string screen, DateTime day)
        {
            // A calendar row renders as "[n] row:" followed by an indented "d MMM" date line, for
            // example "5 Mar" for 5 March under the current culture; group 1 captures n for the
            // tap command.
            var row = Regex.Match(screen, @"\[(\d+)\] row:\n  " + Regex.Escape(day.ToString("d MMM")) + @"\n");
            Assert.True(row.Success, "no calendar row for " + day.ToString("d MMM"));
            return "tap " + row.Groups[1].Value;
        }

        /// <summary>
        /// The prepare action is passed on to DeviceSession.Start; the caller owns the returned
        /// session and must dispose it.
        /// </summary>
        private static DeviceSession OnTheCalendar(Action<Store> prepare = null)
        {
            var phone = DeviceSession.Start(prepare);
            phone.LogIn();
            Assert.Contains("HomeTabbedPage > CalendarPage]", phone.Screen);
            return phone;
        }

        private static string Open(DeviceSession phone, DateTime day) => phone.Run(Tap(phone.Screen, day));

        [Fact]
        public void ActivitiesAreEditedAndSavedAndAZeroLengthOneIsRefused()
        {
            using var phone = OnTheCalendar();
            Assert.Contains("Edit Timecard", Open(phone, Yesterday));

            // The float starts and ends where the shift now ends: no hours, so saving is refused.
            var screen = phone.Run("time End 18:00", "tap 2", "tap Next");
            Assert.Contains("(toast: The duration must be larger than 0. Please check start and end time.)", screen);
            Assert.Contains("Edit Timecard", screen);

            // Elements 15 and 16 are the new row's end time and area picker; ending it at 19:30
            // stretches the shift shown on the breaks page to 07:00 - 19:30.
            screen = phone.Run("time 15 19:30", "pick 16 Telemetry", "tap Next");
            Assert.Contains("Meal and Rest Breaks", screen);
            Assert.Contains("Shift 07:00 - 19:30", screen);

            // Saved on the phone: the calendar opens the timecard with both activities.
            phone.Run("back", "back");
            screen = Open(phone, Yesterday);
            // The short time format puts a narrow no-break space (U+202F) before PM, so the
            // expected text must contain it exactly.
            Assert.Contains("[6] time: 6:00\u202FPM", screen);
            Assert.Contains("[15] time: 7:30\u202FPM", screen);
            Assert.Contains("[16] picker: Telemetry", screen);
        }

        [Fact]
        public void MealAndRestBreaksAreRecorded()
        {
            using var phone = OnTheCalendar();
            Open(phone, Yesterday);

            // A meal starting at 20:00 falls after the 19:00 shift end, so the message appears and
            // Done stays disabled.
            var screen = phone.Run("tap Next", "type \"Rest Breaks\" 2", "tap Add Meal", "pick 3 Meal break taken", "time Start 20:00");
            Assert.Contains("The meal must start within the shift (7:00 AM - 7:00 PM).", screen);
            Assert.Contains("button: Done  (disabled)", screen);

            // Moving the meal into the shift clears the error, and Done opens the review.
            screen = phone.Run("time Start 12:00", "time End 12:30", "tap Done");

            Assert.Contains("Review Timecard", screen);
            Assert.Contains("2 Rest Breaks, 1 Meal(s)", screen);
            Assert.Contains("Meal Time\n  12:00 PM\n  -\n  12:30 PM", screen);
        }

        [Fact]
        public void TimecardIsSignedBothWaysAndSubmitted()
        {
            using var phone = OnTheCalendar();
            Open(phone, Yesterday);
            // A waived meal gets only a start time here, and one rest break is entered.
            phone.Run("tap Next", "type \"Rest Breaks\" 1", "tap Add Meal", "pick 3 Meal break waived", "time Start 12:00", "tap Done");

            var screen = phone.Run("tap Sign");
            Assert.Contains("By signing, the supervisor confirms that the hours above were worked as recorded", screen);

            // Each "sign" command draws a stroke through the listed x,y points on element 1; after
            // that the attestation has to be tapped before Next.
            screen = phone.Run("tap Next", "sign 1 10,40 60,20 120,60 180,30", "tap I attest", "tap Next");
            Assert.Contains("Supervisor Info", screen);

            // Without a first name the app does not let the supervisor sign.
            screen = phone.Run("type \"Last Name\" Cole", "type Title Charge Nurse");
            Assert.Contains("button: Sign  (disabled)", screen);

            screen = phone.Run("type \"First Name\" Dana", "tap Sign");
            Assert.Contains("Supervisor Signature", screen);
            // Approve stays disabled until the supervisor has drawn a signature and attested.
            Assert.Contains("button: Approve  (disabled)", screen);

            screen = phone.Run("sign 1 10,40 60,20 120,60 180,30", "tap I attest", "tap Approve");
            Assert.Contains("Your timecard has been submitted", screen);

            var store = phone.Server.Store;
            // The shift is found by its 07:00 start yesterday; Single fails if there is none or
            // more than one.
            var shift = store.All("Schedules").Single(s => s.Date("Start") == Yesterday.AddHours(7));
            var sent = store.Find("Timecards", "ScheduleId", shift.Int("ScheduleId"));
            Assert.NotNull(sent);
            Assert.Equal("Cole", sent["Supervisor"].Str("LastName"));
            Assert.Equal(1, sent.Int("NumberOfBreaks"));
            // The supervisor's drawn signature has to reach the server as non-empty image data.
            Assert.False(string.IsNullOrEmpty(sent.Str("SupervisorSignatureImageBytes")));

            phone.Run("back", "tap My Calendar");
            screen = Open(phone, Yesterday);
            Assert.Contains("Timecard Submitted", screen);
            Assert.Contains("1 Rest Breaks, 1 Meal(s)", screen);
        }

        [Fact]
        public void TypedProfileSignatureIsReusedOnTheNextTimecard()
        {
            // Without the disclosure and the meal policy the review goes straight to the
            // employee's signature.
            using var phone = OnTheCalendar(store =>
            {
                var worksite = store.Worksite(301);
                // Clearing both IDs on worksite 301 removes the disclosure and meal steps, so Done
                // on the review leads straight to Sign.
                worksite["DisclosureID"] = null;
                worksite["TimeEntryMealBreakPolicyID"] = null;
            });
            Open(phone, Yesterday);

            // Keyboard.png switches the signature to typed mode, and the typed name is kept in the
            // profile.
            var screen = phone.Run("tap Done", "tap Sign", "tap Keyboard.png", "type \"Employee Name Here\" Maria Reyes", "tap I attest", "tap Next");
            Assert.Contains("Supervisor Info", screen);

            // Four backs return to the calendar.
            phone.Run("back", "back", "back", "back");
            Open(phone, DateTime.Today.AddDays(-3));
            screen = phone.Run("tap Done", "tap Sign");

            Assert.Contains("Employee Signature", screen);
            // The next timecard's signature page offers the typed-name entry again instead of the
            // drawing pad.
            Assert.Contains("entry: _  (Employee Name Here)", screen);
        }

        /// <summary>
        /// Builds an activity on Day from whole hours, storing the times as strings in the current
        /// culture's format.
        /// </summary>
        private static Activity Shift(int startHour, int endHour) => new Activity
        {
            StartDateTime = Day.AddHours(startHour).ToString(),
            EndDateTime = Day.AddHours(endHour).ToString()
        };

        [Fact]
        public void EndBeforeStartIsTheNextDayAndPassingFourHoursSetsAMeal()
        {
            var row = new EditTimecardActivityViewModel(Shift(19, 21), new List<Area>(), new List<CostCenter>(), false, false);
            // Two hours (19:00-21:00) are too short for meal options.
            Assert.False(row.ShowMealOptions);

            // An end of 06:00 is earlier than the 19:00 start, so it is placed on the next day: 11
            // hours, which is past four, so a 30m meal is set and Hours is 11 - 0.5 = 10.5.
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
            // The shifts callback gives the 07:00-19:00 shift that the meal is checked against;
            // the 20:00 meal start falls outside it.
            var meal = new MealOptionViewModel(new List<MealOptionItem> { taken }, taken, () => shifts, _ => false, null);

            Assert.False(meal.IsValidate);
            Assert.Contains("start within the shift", meal.AlertInfo);

            // Once the meal times fall inside the shift it validates, and the times are written to
            // the item as dates on Day: 12:00 becomes Day+12h and 12:30 becomes Day+12.5h.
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

            // The service merges the pending activity and the selected meal into the final
            // Activity list: 12:00-12:30 gives a MealLength of 30 minutes and the decode value 1
            // that the item was built with.
            timecard = new ActivitiesService().CreateTimeEntryActivity(timecard);

            var activity = Assert.Single(timecard.Activity);
            Assert.Equal(30, activity.MealLength);
            Assert.Equal(1, activity.MealOptionDecodeValueID);
            Assert.Equal(Day.AddHours(12), activity.MealStartDateTime);
        }
    }
}
