using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Favorite.Platform.Dtos;
using Favorite.Platform.Services.Interfaces;
using Prism.Navigation;
using RenviTro;
using RenviTro.Helpers;
using RenviTro.Models;
using RenviTro.Repositories;
using RenviTro.Services;
using RenviTro.Views;
using StaffingApiServer;
using Xunit;
using Match = RenviTro.Models.Match;

namespace Favorite.Tests
{
    /// <summary>The Jobs tab on the phone stand-in, as a user does it.</summary>
    [Collection(DeviceSession.Collection)]
    public class JobsTests
    {
        /// <summary>The number of the row or tap area whose lines include the text.</summary>
        private static string Row(string screen, string text)
        {
            // Matches a "[N] row:" or "[N] tap:" header, then any number of indented lines, then
            // an indented line equal to the text. For "[3] row:\n  Clinic\n  Springfield, IL\n"
            // and the text "Springfield, IL", it returns "3". Continuation lines must be indented
            // and must not start with "[", so a match cannot run into the next numbered entry.
            var match = Regex.Match(screen, @"\[(\d+)\] (?:row|tap):(?:\n +[^\[\s].*)*?\n +" + Regex.Escape(text) + @"\s*\n");
            // The failure message includes the whole screen, so a missing row can be diagnosed
            // from the test output.
            Assert.True(match.Success, "no row with " + text + " in\n" + screen);
            // Only the number is returned; callers build "tap N" from it.
            return match.Groups[1].Value;
        }

        /// <summary>
        /// The caller owns the signed-in session and disposes it.
        /// </summary>
        private static DeviceSession SignedIn()
        {
            var phone = DeviceSession.Start();
            phone.LogIn();
            return phone;
        }

        [Fact]
        public void SearchShowsOnlyTheOrdersMeetingTheCriteria()
        {
            using var phone = SignedIn();

            // Per diem on one weekday: the two shifts five days from now.
            var day = DateTime.Today.AddDays(5).DayOfWeek.ToString();
            // The first Search tap opens the search form; the one after Done runs the search.
            phone.Run("tap Jobs", "tap Search", "tap Days", "tap " + day, "tap Done");
            var screen = phone.Run("tap Search");
            Assert.Contains("Decatur Regional Hospital", screen);
            Assert.Contains("Illinois River Health", screen);
            Assert.DoesNotContain("Sangamon Valley Medical Center", screen);

            // Contract in one city: the list answers the whole term, not an earlier key's.
            screen = phone.Run("back", "pick \"Order Type\" Contract", "tap City", "type 1 Chic");
            // A list answering an earlier keystroke's term, such as "C", could still include
            // Charlotte.
            Assert.DoesNotContain("Charlotte", screen);
            phone.Run("tap Chicago");
            screen = phone.Run("tap Search");
            Assert.Contains("Lakeshore General Hospital", screen);
            Assert.DoesNotContain("Gateway Heart Institute", screen);

            // Direct hire for one classification.
            phone.Run("back", "pick \"Order Type\" Direct Hire", "tap Classification", "tap Certified Nursing Assistant", "tap Done");
            // Direct hire results show the location as city and state, so the checks look for
            // those strings.
            screen = phone.Run("tap Search");
            Assert.Contains("St. Louis, MO", screen);
            Assert.DoesNotContain("Springfield, IL", screen);
        }

        [Fact]
        public void SortingByPayRateReordersTheDay()
        {
            using var phone = SignedIn();

            // The first Search tap opens the form and the second runs it with the default
            // criteria.
            var screen = phone.Run("tap Jobs", "tap Search", "tap Search");
            // Before sorting, the order of the two clinics is fixed by the default sort, so the
            // swap below shows the pay-rate sort took effect.
            Assert.True(screen.IndexOf("Sangamon Valley Medical Center") < screen.IndexOf("Prairie Memorial West Clinic"));

            screen = phone.Run("tap Sort Menu", "tap Pay Rate");

            // Choosing an option must close the sort popup.
            Assert.DoesNotContain("popup", screen);
            Assert.True(screen.IndexOf("Prairie Memorial West Clinic") < screen.IndexOf("Sangamon Valley Medical Center"));
        }

        [Fact]
        public void ClientDetailsOpenFromTheConversation()
        {
            using var phone = SignedIn();

            var screen = phone.Run("tap Messaging");
            // The conversation is found by its row text and opened by the row number.
            phone.Run("tap " + Row(screen, "Dana Whitfield"));
            screen = phone.Run("tap Details");

            Assert.Contains("# popup ClientDetailsPopupPage", screen);
            Assert.Contains("Recruiter", screen);
            Assert.Contains("Springfield, IL", screen);
            // The cancel icon must close the client-details popup.
            Assert.DoesNotContain("popup", phone.Run("tap ic_cancel.png"));
        }

        [Fact]
        public void AvailabilityMatchedToAShiftIsBookedAfterConfirming()
        {
            using var phone = SignedIn();

            // The calendar's Match shows the open shifts inside each availability.
            var screen = phone.Run("tap Match");
            // Each availability shows its hours, and the open shifts inside it are listed as rows.
            Assert.Contains("Available 7:00 AM - 7:00 PM", screen);
            // Both row numbers come from the same screen, read before either tap.
            phone.Run("tap " + Row(screen, "Sangamon Valley Medical Center"), "tap " + Row(screen, "Decatur Regional Hospital"));

            // Decatur's credential check fails (the influenza vaccine), so only Sangamon is booked.
            screen = phone.Run("tap Select");
            // The failed check is named by its category and item on the screen after Select.
            Assert.Contains("Health and Immunizations: Influenza Vaccine", screen);
            // The flagged match cannot be tapped back into the booking.
            phone.Run("tap " + Row(screen, "Decatur Regional Hospital"));
            // Confirm books only the matches still selected.
            screen = phone.Run("tap Confirm");

            Assert.Contains("The following shifts have been booked:", screen);
            Assert.Contains("Sangamon Valley Medical Center", screen);
            Assert.DoesNotContain("Decatur Regional Hospital", screen);
            // The booked order's status becomes 3 and a schedule row is added for it, while the
            // flagged order stays at 1.
            Assert.Equal(3, phone.Server.Store.Order(8001).Int("Status"));
            Assert.Contains(phone.Server.Store.All("Schedules"), s => s.Int("OrderId") == 8001);
            Assert.Equal(1, phone.Server.Store.Order(8003).Int("Status"));
            // Done returns to the calendar.
            Assert.Contains("CalendarPage", phone.Run("tap Done"));
        }

        [Fact]
        public void SavedSearchRunsFromTheJobsTabAndIsDeleted()
        {
            using var phone = SignedIn();

            // Runs a Chicago contract search and opens Save Search from its results.
            phone.Run("tap Jobs", "tap Search", "pick \"Order Type\" Contract", "tap City", "type 1 Chic", "tap Chicago", "tap Search", "tap Save Search");
            var screen = phone.Run("type \"Search Name\" Chicago contracts", "tap Save");
            // After saving, the results page offers Edit Search in place of Save Search.
            Assert.Contains("button: Edit Search", screen);
            // Exactly one stored search has the name, and its city is stored with the state added.
            var saved = Assert.Single(phone.Server.Store.All("SavedSearches"), s => s.Str("Name") == "Chicago contracts");
            Assert.Equal("Chicago, IL", saved.Str("City"));

            screen = phone.Run("back", "back");
            // Two backs return to the Jobs tab, where the saved search is listed and opened by its
            // row number.
            screen = phone.Run("tap " + Row(screen, "Chicago contracts"));
            Assert.Contains("Lakeshore General Hospital", screen);
            Assert.DoesNotContain("Hoosier Valley Hospital", screen);

            // Edit opens the saved-search list for editing; Delete asks for confirmation, and
            // "answer Delete" gives it.
            phone.Run("back", "tap Edit", "tap Chicago contracts", "tap Delete");
            screen = phone.Run("answer Delete");
            // The other seeded search stays, and the server store no longer holds the deleted one.
            Assert.Contains("ICU shifts near home", screen);
            Assert.DoesNotContain("Chicago contracts", screen);
            Assert.DoesNotContain(phone.Server.Store.All("SavedSearches"), s => s.Str("Name") == "Chicago contracts");
        }

        [Fact]
        public void SavedSearchIsEditedWithoutAnError()
        {
            using var phone = SignedIn();

            // Adds the Emergency specialty to the seeded search.
            phone.Run("tap Jobs", "tap ICU shifts near home", "tap Edit Search", "tap Specialty", "tap Emergency", "tap Done");
            // The wait gives the save time to finish and navigate before the screen is read.
            var screen = phone.Run("tap Save", "wait 500");

            Assert.Contains("[RootNavigationPage > SearchResultPage]", screen);
            Assert.DoesNotContain("-- dialog", screen);
            // The seeded search 701 must now store two areas.
            Assert.Equal(2, phone.Server.Store.All("SavedSearches").Single(s => s.Int("Id") == 701)["Areas"].AsArray().Count);
        }

        [Fact]
        public void NewShiftPushOpensTheResultsOfItsSavedSearch()
        {
            using var phone = SignedIn();

            // The payload names saved search 701 and the orders 8003 and 8005, with string values
            // for the id and the order list.
            phone.Run("sleep", "push {\"NotificationType\":\"NewShiftAdded\",\"Title\":\"New shifts\",\"Message\":\"2 new shifts match ICU shifts near home\","
                + "\"SavedSearchId\":\"701\",\"SearchType\":\"perdiem\",\"OrderIds\":\"8003,8005\",\"SubText\":\"ICU shifts near home\"}");
            // Opening the notification must show the search results for those two orders only.
            var screen = phone.Run("open 1");

            Assert.Contains("SearchResultPage", screen);
            Assert.Contains("Decatur Regional Hospital", screen);
            Assert.Contains("Sangamon Valley Medical Center", screen);
            Assert.DoesNotContain("Prairie Memorial Hospital", screen);
            // Results reached through the push still belong to the saved search, so Edit Search is
            // offered.
            Assert.Contains("button: Edit Search", screen);
        }

        [Fact]
        public void SubmittalRowsShowTheDetailsOfEachOrderType()
        {
            using var phone = SignedIn();

            var screen = phone.Run("tap Jobs", "tap Submittals");

            // Each pair of texts must sit in the same row, which shows that every order type's row
            // carries its own details.
            Assert.Equal(Row(screen, "Decatur, IL"), Row(screen, "Full Time, Day"));
            Assert.Equal(Row(screen, "Illinois River Health"), Row(screen, "13 weeks, Evening"));
            Assert.Equal(Row(screen, "Peoria, IL"), Row(screen, "Medical/Surgical"));
        }
    }

    /// <summary>The rules the job screens rest on, through the app's own view models.</summary>
    public class JobRulesTests
    {
        /// <summary>
        /// Records the page names passed to NavigateToThisPage; every other navigation throws, so a
        /// test fails if the view model takes another route.
        /// </summary>
        private sealed class Navigation : ICommonNavigation
        {
            public List<string> Pages { get; } = new List<string>();
            public INavigationService NavigationService { get; set; }

            public Task NavigateToThisPage(string PageName, NavigationParameters parameters = null, bool? useModalNavigation = null, bool animated = true, bool fromRoot = false, bool isRemoveInBackStack = false, bool needRefreshPrevPage = false) { Pages.Add(PageName); return Task.CompletedTask; }
            public Task NavigateMainScreen(bool forceRefresh = false, NavigationParameters parameters = null, bool? useModalNavigation = null, bool animated = true) => throw new NotSupportedException();
            public Task NavigateToLogging(NavigationParameters parameters = null, bool? useModalNavigation = null, bool animated = true) => throw new NotSupportedException();
            public Task NavigateToPasswordResetPage(NavigationParameters parameters = null, bool? useModalNavigation = null, bool animated = true) => throw new NotSupportedException();
            public Task NavigateToMessageThreadPage(NavigationParameters parameters = null, bool? useModalNavigation = null, bool animated = true, bool removePreviousPage = false, bool isDeepLink = false) => throw new NotSupportedException();
            public Task NavigateToContactsPage(NavigationParameters parameters = null, bool? useModalNavigation = null, bool animated = true) => throw new NotSupportedException();
            public Task NavigateToClientDetailsPopupPage(NavigationParameters parameters = null, bool? useModalNavigation = null, bool animated = true) => throw new NotSupportedException();
            public Task NavigateToSelectionListPage(NavigationParameters parameters = null, bool useModalNavigation = true) => throw new NotSupportedException();
            public Task NavigateToSearchResultPage(NavigationParameters parameters = null, bool? useModalNavigation = null, bool animated = true, bool fromRoot = false) => throw new NotSupportedException();
            public Task NavigateAfterMatchedToOrders(NavigationParameters parameters = null, bool? useModalNavigation = null, bool animated = true, bool fromRoot = false) => throw new NotSupportedException();
            public Task NavigateAfterSearchResultsModalClosed(NavigationParameters parameters = null, bool? useModalNavigation = null, bool animated = true, bool fromRoot = false) => throw new NotSupportedException();
            public Task NavigateToSortMenuPopupPage(NavigationParameters parameters = null) => throw new NotSupportedException();
        }

        /// <summary>
        /// Every shift falls on 5 March 2026 and is given by its start hour and length, so a start
        /// of 19 with 12 hours ends at 07:00 the next day.
        /// </summary>
        private static Match Shift(int orderId, int orderTypeId, int startHour, int hours) => new Match
        {
            OrderId = orderId,
            OrderTypeId = orderTypeId,
            StartDateTime = new DateTime(2026, 3, 5).AddHours(startHour),
            EndDateTime = new DateTime(2026, 3, 5).AddHours(startHour + hours)
        };

        /// <summary>
        /// Builds the results page for one order type, with a single day group holding the given
        /// matches, as a search would leave it.
        /// </summary>
        private static SearchResultPageViewModel Results(int orderTypeId, IEnumerable<Match> matches, JobDialogs dialogs, Navigation navigation)
        {
            var results = new SearchResultPageViewModel(null, null, null, dialogs, new TestEvents(), navigation)
            {
                SearchParameters = new SearchFilter(orderTypeId, "test", null, null)
            };
            results.GroupedMatches = new ObservableCollection<Grouping<MatchGroup, Match>>
            {
                new Grouping<MatchGroup, Match>(new MatchGroup(new DateTime(2026, 3, 5), null, false), matches)
            };
            return results;
        }

        [Fact]
        public void ChoosingAnOverlappingPerDiemShiftDropsTheEarlierChoice()
        {
            // Day runs 07:00 to 19:00, evening 15:00 to 23:00, night 19:00 to 07:00, and wide
            // 14:00 to 24:00. Day and night only touch at 19:00, while evening overlaps both.
            Match day = Shift(1, 1, 7, 12), evening = Shift(2, 1, 15, 8), night = Shift(3, 1, 19, 12), wide = Shift(4, 1, 14, 10);
            var results = Results(1, new[] { day, evening, night, wide }, new JobDialogs(), new Navigation());

            results.ItemTappedCommand.Execute(day);
            results.ItemTappedCommand.Execute(night);
            Assert.True(day.IsSelected && night.IsSelected); // back to back is allowed
            Assert.True(results.SelectButtonIsEnabled);

            // Evening overlaps day from 15:00 to 19:00 and night from 19:00 to 23:00, so selecting
            // it clears both.
            results.ItemTappedCommand.Execute(evening);

            Assert.True(evening.IsSelected);
            Assert.False(day.IsSelected);
            Assert.False(night.IsSelected);

            // A shift that starts before and ends after the chosen one overlaps it too.
            results.ItemTappedCommand.Execute(wide);
            // Wide, 14:00 to 24:00, encloses evening, so evening is cleared.
            Assert.True(wide.IsSelected);
            Assert.False(evening.IsSelected);
        }

        [Fact]
        public void ProposingToMoreThanTenOrdersIsRefused()
        {
            var dialogs = new JobDialogs();
            var navigation = new Navigation();
            // Eleven selected shifts of order type 2, one more than the allowed ten.
            var orders = Enumerable.Range(1, 11).Select(i => Shift(i, 2, 7, 12)).ToList();
            orders.ForEach(o => o.IsSelected = true);
            var results = Results(2, orders, dialogs, navigation);

            results.SelectCommand.Execute();
            // The refusal is a single alert, and no page is opened.
            Assert.Contains("exceeded the number of orders", Assert.Single(dialogs.Alerts));
            Assert.Empty(navigation.Pages);

            // With one shift deselected, exactly ten remain, which is allowed and leads to the
            // confirm page.
            orders[0].IsSelected = false;
            results.SelectCommand.Execute();
            Assert.Equal("ConfirmMatchesPage", Assert.Single(navigation.Pages));
        }
    }

    /// <summary>Error paths of the job screens that use the device's data folder or the
    /// replacement server.</summary>
    [Collection(AppStateCollection.Name)]
    public class JobErrorTests
    {
        private sealed class FailingPlaces : INativeCitySearchService
        {
            /// <summary>
            /// Every lookup returns an error status with a message instead of predictions.
            /// </summary>
            public Task<CityResultDto> GetPredictions(string query) =>
                Task.FromResult(new CityResultDto { Status = "Error", Error_message = "Could not retrieve city list: 7: Network error" });
        }

        [Fact]
        public void CitySearchThatFailsShowsTheErrorInsteadOfTheList()
        {
            using var device = new TestDevice();
            var errors = new ErrorService(device);
            // The city service gets the failing lookup and a null second argument; errors are
            // logged through the TestDevice's folder.
            var cities = new CityRepository(new CityService(errors, null, new FailingPlaces()));
            var page = new CitySearchPageViewModel(errors, new JobDialogs(), null, cities);

            // The checks run right after the setter, so the search and its error handling must
            // finish inside it.
            page.SearchTerm = "Spri";

            Assert.True(page.WasError);
            Assert.False(page.ShowSearchResultsList);
            // The user sees a fixed message, not the lookup's own error text.
            Assert.Equal("A problem was encountered while searching for cities. Please try again.", page.ErrorMessage);
        }

        [Fact]
        public async Task FailedDeleteIsReportedAndNothingIsRefreshed()
        {
            await using var app = await ApiApp.StartAsync();
            Assert.True((await app.Login.AuthenticateUser(app.UserName, app.Password)).isSuccess());
            var dialogs = new JobDialogs();
            var refreshed = 0;
            app.Events.GetEvent<SavedSearchChangedEvent>().Subscribe(() => refreshed++);
            var page = new SavedSearchDeletePageViewModel(app.Events, app.Profile, app.ErrorService, null, dialogs);
            // Loading the page reads the signed-in user's saved searches from the server.
            await page.OnNavigatedTo(new NavigationParameters());

            // The search goes away on the server (another device) before the user deletes it here.
            var row = page.SavedSearches.First(s => s.SavedSearchItem.Name == "Travel ICU contracts");
            page.SavedSearchTappedCommand.Execute(row);
            // Removes the chosen search from the server store between the tap and the delete, so
            // the server refuses the delete.
            app.Server.Store.A("SavedSearches").Remove(app.Server.Store.Find("SavedSearches", "Id", row.SavedSearchItem.SavedSearchId));
            // The command runs asynchronously, so the test polls for the alert instead of
            // asserting at once.
            page.DeleteCommand.Execute();
            await WaitFor(() => dialogs.Alerts.Count > 0);

            Assert.Equal("A problem was encountered while removing the saved searches. Please try again.", Assert.Single(dialogs.Alerts));
            // No SavedSearchChangedEvent is published, so no list is refreshed after the failure.
            Assert.Equal(0, refreshed);
        }

        private static async Task WaitFor(Func<bool> condition)
        {
            // Polls every 10 ms up to 500 times, about five seconds, and returns quietly on
            // timeout; the asserts that follow then report the failure.
            for (var i = 0; i < 500 && !condition(); i++)
            {
                await Task.Delay(10);
            }
        }
    }

    /// <summary>The dialogs the view models show: alerts are kept, confirmations say yes.</summary>
    internal sealed class JobDialogs : IDialogService
    {
        /// <summary>
        /// Every message passed to Alert or AlertAsync is kept in order for the tests to check.
        /// </summary>
        public List<string> Alerts { get; } = new List<string>();

        /// <summary>
        /// Returns the cancel text, so any action sheet is dismissed.
        /// </summary>
        public Task<string> ActionSheetAsync(string title, string cancel, string destructive, CancellationToken? cancelToken = null, params string[] buttons) => Task.FromResult(cancel);
        /// <summary>
        /// Returns null as the alert's handle.
        /// </summary>
        public IDisposable Alert(string message, string title = null, string okText = null) { Alerts.Add(message); return null; }
        public Task AlertAsync(string message, string title = null, string okText = null, CancellationToken? cancelToken = null) { Alerts.Add(message); return Task.CompletedTask; }
        /// <summary>
        /// Every confirmation is answered yes, so confirmed actions go ahead.
        /// </summary>
        public Task<bool> ConfirmAsync(string message, string title = null, string okText = null, string cancelText = null, CancellationToken? cancelToken = null) => Task.FromResult(true);
        /// <summary>
        /// The progress and toast dialogs return null and record nothing.
        /// </summary>
        public IDialogServiceProgressResult Progress(string title = null, Action onCancel = null, string cancelText = null, bool show = true) => null;
        public IDisposable Toast(string title, TimeSpan? dismissTimer = null) => null;
    }
}
