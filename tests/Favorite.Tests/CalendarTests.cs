/*
 * Drives the app's calendar tab through a text-mode phone session and checks both the printed
 * screen and the server's store after each user action. Each test starts a signed-in session,
 * optionally editing the seeded store first, then sends commands such as tap, answer, time and
 * pick, and reads the screen text that comes back. Helpers find a day's row in that text by its "d
 * MMM" label and its bracketed number, which later tap commands take. Work the app finishes in the
 * background is awaited by polling the screen. The clock tests set the static Geolocation position
 * and clear it in finally, because every later session reads the same value.
 */
using System;
using System.Linq;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using StaffingApiServer;
using Xamarin.Essentials;
using Xunit;
using Location = RenviTro.Helpers.Location;

namespace Favorite.Tests
{
    /// <summary>
    /// The calendar tab and what it reaches: shifts, availability and timecard states by
    /// date, the month view, refresh and the scheduled-only filter; adding, editing and deleting
    /// availability; a completed shift; contract schedules; clock in and out. On the phone
    /// stand-in as a user does them, then the location rules clock-in rests on.
    /// </summary>
    [Collection(DeviceSession.Collection)]
    public class CalendarTests
    {
        // The seeded worksite of the nurse's contract (Prairie Memorial Hospital).
        const double WorksiteLatitude = 39.8103, WorksiteLongitude = -89.6445;

        /// <summary>
        /// Offsets count whole days from today's midnight, so Day(-8) or Day(7) names a date
        /// whatever the time of the run.
        /// </summary>
        static DateTime Day(int offset) => DateTime.Today.AddDays(offset);

        /// <summary>
        /// The ISO form the date and calendar tap commands take, e.g. the 2nd of March prints as
        /// yyyy-03-02.
        /// </summary>
        static string Iso(DateTime day) => day.ToString("yyyy-MM-dd");

        /// <summary>The calendar row of a day: its lines, up to the next row.</summary>
        static string Row(string screen, DateTime day)
        {
            // Matches the header "[n] row:", the line with the day's label (e.g. "5 Mar"), then
            // every following line indented by two spaces; the first unindented line ends the row,
            // so the next day's text is left out. Escape keeps the label literal.
            var match = Regex.Match(screen, @"\[(\d+)\] row:\n  " + Regex.Escape(day.ToString("d MMM")) + @"\n(  .*\n)*");
            Assert.True(match.Success, "no row for " + day.ToString("d MMM"));
            return match.Value;
        }

        /// <summary>
        /// The number in the row's brackets is what "tap n" takes to open that day.
        /// </summary>
        static string RowNumber(string screen, DateTime day) => Regex.Match(Row(screen, day), @"\[(\d+)\]").Groups[1].Value;

        /// <summary>Work the app finishes in the background (a reload after a change, the clock-in
        /// request) can outlast the device's quiet time: waits until the screen shows the text.</summary>
        static string Until(DeviceSession phone, string text)
        {
            var screen = phone.Screen;
            // At most 40 waits of 250 ms, about ten seconds; the last screen is returned even when
            // the text never appears, so the caller's assertion reports the failure.
            for (int i = 0; i < 40 && !screen.Contains(text); i++)
                screen = phone.Run("wait 250");
            return screen;
        }

        /// <summary>
        /// The calendar control's number, used as "tap n yyyy-MM-dd" to pick a date in it.
        /// </summary>
        static string CalendarNumber(string screen) => Regex.Match(screen, @"\[(\d+)\] calendar:").Groups[1].Value;

        /// <summary>
        /// prepare, when given, edits the store the session is started with.
        /// </summary>
        static DeviceSession SignedIn(Action<Store> prepare = null)
        {
            var phone = DeviceSession.Start(prepare);
            phone.LogIn();
            // Login must land on the calendar tab, which every test here starts from.
            Assert.Contains("HomeTabbedPage > CalendarPage]", phone.Screen);
            return phone;
        }

        /// <summary>
        /// Times go through Store.Local and each entry gets a fresh id from the store; AllDay and
        /// Negative both false make a plain available slot.
        /// </summary>
        static JsonObject Availability(Store store, DateTime start, DateTime end) => new JsonObject
        {
            ["AvailabilityId"] = store.NextId(), ["Start"] = Store.Local(start), ["End"] = Store.Local(end),
            ["AllDay"] = false, ["Negative"] = false, ["Note"] = null
        };

        [Fact]
        public void CalendarShowsShiftsAvailabilityAndTimecardStatesByDate()
        {
            using var phone = SignedIn();
            var screen = phone.Screen;

            Assert.Contains("(Today)", Row(screen, Day(0)));
            Assert.Contains("Prairie Memorial Hospital", Row(screen, Day(0)));
            Assert.Contains("12:00\u202FAM - 11:59\u202FPM\n  Available", Row(screen, Day(2)));
            Assert.Contains("Unavailable", Row(screen, Day(12)));
            Assert.DoesNotContain("Prairie Memorial Hospital", Row(screen, Day(2)));

            // A past shift with its timecard in opens the review; one without opens the editor.
            Assert.Contains("Review Timecard", phone.Run("tap " + RowNumber(screen, Day(-8))));
            screen = phone.Run("back");
            Assert.Contains("Edit Timecard", phone.Run("tap " + RowNumber(screen, Day(-3))));
            // Crashes holds failures raised inside the app; none may occur on either screen.
            Assert.Empty(phone.Device.Crashes);
        }

        [Fact]
        public void TraditionalCalendarShowsTheMonthAndGoesBackToTheList()
        {
            using var phone = SignedIn();

            var screen = phone.Run("tap TradCal");

            Assert.Contains("[RootNavigationPage > TraditionalCalendarPage]", screen);
            // The month page lists each day as "yyyy-MM-dd weekday"; today's line must name a
            // shift. Tapping a date there returns to the list page.
            Assert.Matches(Iso(Day(0)) + @" \w+ \(today\): Shift \(", screen);
            screen = phone.Run("tap " + CalendarNumber(screen) + " " + Iso(Day(1)));
            Assert.Contains("HomeTabbedPage > CalendarPage]", screen);
            Assert.Empty(phone.Device.Crashes);
        }

        [Fact]
        public void RefreshShowsWhatChangedOnTheServer()
        {
            using var phone = SignedIn();
            // Checked first so the later assertion proves the refresh, not the start, brought the
            // slot in.
            Assert.DoesNotContain("Available", Row(phone.Screen, Day(7)));
            var store = phone.Server.Store;
            // The store is edited only while its gate is held, and the gate is released in finally
            // so a failed add cannot leave it held.
            store.Gate.Wait();
            try { store.A("Availabilities").Add(Availability(store, Day(7).AddHours(10), Day(7).AddHours(14))); }
            finally { store.Gate.Release(); }

            var screen = phone.Run("tap Refresh");

            Assert.Contains("10:00\u202FAM - 2:00\u202FPM\n  Available", Row(screen, Day(7)));
            // An error alert on refresh would show as a dialog and fail here.
            Assert.DoesNotContain("-- dialog", screen);
        }

        [Fact]
        public void OnlyScheduledShiftsHidesAvailabilityAndFreeDays()
        {
            using var phone = SignedIn();

            var screen = phone.Run("toggle Only Show Scheduled Shifts");

            Assert.DoesNotContain("Available", screen);
            // With the filter on, day 2 (availability only) has no row at all, while today's shift
            // row stays.
            Assert.DoesNotMatch(@"\] row:\n  " + Regex.Escape(Day(2).ToString("d MMM")) + "\n", screen);
            Assert.Contains("Prairie Memorial Hospital", Row(screen, Day(0)));
            screen = phone.Run("toggle Only Show Scheduled Shifts");
            Assert.Contains("Available", Row(screen, Day(2)));
        }

        [Fact]
        public void AvailabilityIsAddedForADayAndOneEndingAtItsStartIsRefused()
        {
            using var phone = SignedIn();
            phone.Run("tap btn_pressed_add.png", "answer Per Diem Availability");
            Assert.Contains("Add Per Diem Availability", phone.Screen);

            // Zero hours: the availability would end when it starts.
            var screen = phone.Run("tap 1 " + Iso(Day(7)), "time Hours 00:00", "tap Save & Add More");
            // No start time was set, so 07:00 is the default start; the message lists each refused
            // date with that start.
            Assert.Contains("Availability Failed:\n• " + Day(7).ToString("MM/dd/yyyy") + " @ 07:00", screen);
            phone.Run("answer OK");

            // Eight hours from 07:00 end at 15:00, shown as 7:00 AM - 3:00 PM; the store must hold
            // exactly one such entry.
            screen = phone.Run("tap 1 " + Iso(Day(7)), "time Hours 08:00", "tap Save & Add More");
            Assert.Contains("Availability Added:\n• " + Day(7).ToString("MM/dd/yyyy") + " @ 07:00", screen);
            phone.Run("answer OK", "back");
            // The calendar reloads in the background after going back, so the new row is awaited.
            screen = Until(phone, "7:00\u202FAM - 3:00\u202FPM\n  Available");

            Assert.Contains("7:00\u202FAM - 3:00\u202FPM\n  Available", Row(screen, Day(7)));
            Assert.Single(phone.Server.Store.All("Availabilities"), a => a.Date("Start") == Day(7).AddHours(7) && a.Date("End") == Day(7).AddHours(15));
        }

        [Fact]
        public void AvailabilityIsEditedThenDeleted()
        {
            // The seeded slot runs 9:00 to 17:00 on day 7.
            using var phone = SignedIn(store => store.A("Availabilities").Add(Availability(store, Day(7).AddHours(9), Day(7).AddHours(17))));

            var screen = phone.Run("tap " + RowNumber(phone.Screen, Day(7)));
            Assert.Contains("Availability Detail", screen);
            // Moving the start to 10:00 moves the whole slot: the row expects 10:00 AM - 6:00 PM,
            // keeping the eight-hour length.
            screen = phone.Run("time \"Start Time\" 10:00", "tap Save & Add More");
            Assert.Contains("Availability updated:\n " + Day(7).ToString("MM/dd/yyyy") + " @ 10:00", screen);
            phone.Run("answer OK", "back");
            screen = Until(phone, "10:00\u202FAM - 6:00\u202FPM\n  Available");
            Assert.Contains("10:00\u202FAM - 6:00\u202FPM\n  Available", Row(screen, Day(7)));

            phone.Run("tap " + RowNumber(screen, Day(7)), "tap Delete");
            // The confirmation names the date in MM/dd/yyyy.
            Assert.Contains("Are you sure you want to delete the availability for " + Day(7).ToString("MM/dd/yyyy") + "?", phone.Screen);
            screen = phone.Run("answer Delete Availability");
            Assert.Contains("Availability Deleted:", screen);
            phone.Run("answer OK");
            // The same polling as Until, but it waits for text to leave the row.
            for (int i = 0; i < 40 && Row(phone.Screen, Day(7)).Contains("Available"); i++)
                phone.Run("wait 250");

            Assert.DoesNotContain("Available", Row(phone.Screen, Day(7)));
            // Start may be null, hence the ?.; no entry may remain on that date.
            Assert.DoesNotContain(phone.Server.Store.All("Availabilities"), a => a.Date("Start")?.Date == Day(7));
        }

        [Fact]
        public void CompletedShiftIsAdded()
        {
            using var phone = SignedIn();
            phone.Run("tap btn_pressed_add.png", "answer Completed Shift");
            Assert.Contains("Add Shift", phone.Screen);

            // Four days back, so the completed shift lies in the past.
            var day = Day(-4);
            // Start 06:00 with an 08:00 duration gives 6:00 AM - 2:00 PM, and the store's Hours
            // must be 8.
            phone.Run("pick Facility Prairie Memorial Hospital (Springfield, IL)", "date Date " + Iso(day),
                "tap Start Time", "time 06:00", "tap Duration", "time 08:00",
                "pick Area Intensive Care", "pick Class RN", "pick \"Cost Center\" ICU-4W - ICU 4 West");
            phone.Run("tap Create Shift");
            var screen = Until(phone, "6:00\u202FAM - 2:00\u202FPM");

            Assert.Contains("HomeTabbedPage > CalendarPage]", screen);
            Assert.Contains("6:00\u202FAM - 2:00\u202FPM", Row(screen, day));
            Assert.Single(phone.Server.Store.All("Schedules"), s => s.Date("Start") == day.AddHours(6) && s.Dec("Hours") == 8);
        }

        [Fact]
        public void ContractSchedulesAreAdded()
        {
            using var phone = SignedIn();
            var screen = phone.Run("tap btn_pressed_add.png", "answer Contract Schedules");
            Assert.Contains("Enter Contract Details", screen);
            Assert.Contains("Prairie Health System", screen);

            screen = phone.Run("tap " + CalendarNumber(screen) + " " + Iso(Day(7)), "tap Save");
            Assert.Contains("Contract Schedules Added:\n• " + Day(7).ToString("MM/dd/yyyy") + " @ 07:00", screen);
            phone.Run("answer OK");
            // The header, weekday and times are matched together so the wait ends on day 7's row
            // and not on another day with the same times.
            screen = Until(phone, "] row:\n  " + Day(7).ToString("d MMM") + "\n  " + Day(7).ToString("ddd") + "\n  7:00\u202FAM - 7:00\u202FPM");

            Assert.Contains("HomeTabbedPage > CalendarPage]", screen);
            Assert.Contains("7:00\u202FAM - 7:00\u202FPM", Row(screen, Day(7)));
            // The new schedule must belong to the contract's order and start at 07:00 on day 7.
            Assert.Single(phone.Server.Store.All("Schedules"), s => s.Int("OrderId") == 9001 && s.Date("Start") == Day(7).AddHours(7));
        }

        [Fact]
        public void ClockInNeedsTheLocationAndSendsIt()
        {
            // Today's shift started half an hour ago.
            var start = DateTime.Now.AddMinutes(-30);
            // The seeded shift's start is moved to half an hour ago, local time, so clock-in is
            // offered.
            using var phone = SignedIn(store => store.Find("Schedules", "ScheduleId", 5111)["Start"] = Store.Local(start));
            try
            {
                // With no position the location helper gets null, and the app must show the
                // "Unable to determine" alert instead of clocking in.
                Geolocation.Position = null;
                var screen = phone.Run("tap Clock In for Shift");
                Assert.Contains("Which action would you like to take?", screen);
                phone.Run("answer Clock In for Shift");
                Assert.Contains("Unable to determine your location. Please try again later.", Until(phone, "Unable to determine"));
                phone.Run("answer OK");

                // 0.001 degree north of the worksite.
                Geolocation.Position = new Xamarin.Essentials.Location(WorksiteLatitude + 0.001, WorksiteLongitude);
                phone.Run("tap Clock In for Shift", "answer Clock In for Shift");
                Assert.Contains("You have successfully clocked in.", Until(phone, "You have successfully clocked in."));
                phone.Run("answer OK");
                screen = Until(phone, "Clocked In");

                // start.Date rather than today, because half an hour earlier may fall on yesterday
                // just after midnight.
                Assert.Contains("Clocked In", Row(screen, start.Date));
                var shift = phone.Server.Store.Find("Schedules", "ScheduleId", 5111);
                Assert.NotNull(shift.Str("ClockIn"));
                Assert.Equal((decimal)(WorksiteLatitude + 0.001), shift.Dec("ClockInLatitude"));
                // 0.001 degree of latitude is about 0.069 miles, inside 0.05 to 0.1.
                Assert.InRange(shift.Dec("ClockInDistance").Value, 0.05m, 0.1m);
            }
            finally
            {
                // Geolocation.Position is static and read by every later session, so it is cleared
                // even when an assertion fails.
                Geolocation.Position = null;
            }
        }

        [Fact]
        public void ClockOutIsSentWithTheLocationWhenTheTimecardIsSigned()
        {
            // Clocked in to today's shift, which started an hour ago.
            var start = DateTime.Now.AddHours(-1);
            using var phone = SignedIn(store =>
            {
                var shift = store.Find("Schedules", "ScheduleId", 5111);
                shift["Start"] = Store.Local(start);
                // ClockIn is written as UTC while Start is written as local time.
                shift["ClockIn"] = Store.Utc(start.AddMinutes(5));
            });
            try
            {
                Geolocation.Position = new Xamarin.Essentials.Location(WorksiteLatitude, WorksiteLongitude + 0.001);
                phone.Run("tap Clocked In");
                Assert.Contains("Edit Timecard", phone.Screen);
                // The meal is marked waived and its time set to half an hour after the start, in
                // HH:mm.
                phone.Run("tap Next", "type 1 2", "tap Add Meal", "pick 3 Meal break waived", "time 4 " + start.AddMinutes(30).ToString("HH:mm"), "tap Done");
                Assert.Contains("Review Timecard", phone.Screen);
                // Each signature is a stroke through three points; the worker signs, then the
                // supervisor's name and title are typed before their signature and Approve.
                phone.Run("tap Sign", "tap Next", "sign 1 10,10 50,40 90,20", "tap 3", "tap Next");
                phone.Run("type 2 Dana", "type 3 Whitfield", "type 4 Charge Nurse", "tap Sign");
                Assert.Contains("Supervisor Signature", phone.Screen);
                phone.Run("sign 1 10,10 50,40 90,20", "tap 3", "tap Approve");

                var shift = phone.Server.Store.Find("Schedules", "ScheduleId", 5111);
                Assert.NotNull(shift.Str("ClockOut"));
                // The clock-out carries the longitude 0.001 degree east of the worksite, and
                // exactly one timecard is stored for the shift.
                Assert.Equal((decimal)(WorksiteLongitude + 0.001), shift.Dec("ClockOutLongitude"));
                Assert.Single(phone.Server.Store.All("Timecards"), t => t.Int("ScheduleId") == 5111);
                Assert.Empty(phone.Device.Crashes);
            }
            finally
            {
                Geolocation.Position = null;
            }
        }

        [Fact]
        public void ClockedOutShiftWithoutATimecardIsNotOfferedClockOut()
        {
            var start = DateTime.Now.AddHours(-2);
            using var phone = SignedIn(store =>
            {
                var shift = store.Find("Schedules", "ScheduleId", 5111);
                shift["Start"] = Store.Local(start);
                shift["ClockIn"] = Store.Utc(start.AddMinutes(5));
                shift["ClockOut"] = Store.Utc(start.AddMinutes(90));
            });

            // With both ClockIn and ClockOut set and no timecard, the row must not show the
            // clocked-in state.
            Assert.DoesNotContain("Clocked In", Row(phone.Screen, start.Date));
        }

        [Fact]
        public void DistanceIsInMilesAndNeedsBothPoints()
        {
            // One thousandth of a degree of latitude is about 0.069 miles.
            var distance = Location.CalculateDistance((39.8113m, -89.6445m), ((decimal)WorksiteLatitude, (decimal)WorksiteLongitude));

            // CalculateDistance takes decimal (latitude, longitude) pairs and returns nullable
            // miles; 0.068 to 0.070 brackets the 0.069 above.
            Assert.InRange(distance.Value, 0.068, 0.070);
            // A null coordinate in either point gives null, not a distance of zero.
            Assert.Null(Location.CalculateDistance((39.8113m, -89.6445m), (null, -89.6445m)));
        }
    }
}
