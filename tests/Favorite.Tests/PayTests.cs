using System;
using System.Linq;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using RenviTro.Dtos;
using RenviTro.Repositories;
using StaffingApiServer;
using Xunit;

namespace Favorite.Tests
{
    /// <summary>Pay history, W-4 and direct deposit on the phone stand-in, as a user does it.</summary>
    [Collection(DeviceSession.Collection)]
    public class PayTests
    {
        /// <summary>
        /// Formats a date that many days from today the way the store writes dates, so the expected
        /// text matches the app's.
        /// </summary>
        private static string Day(int days) => Store.Day(DateTime.Today.AddDays(days));

        [Fact]
        public void PayStubsOfTheSearchWindowListNewestFirstAndOneOpensWithItsFigures()
        {
            // A stub paid 120 days ago is outside the 90 days the app asks for.
            using var phone = DeviceSession.Start(store => store.A("PayStubs").Add(new JsonObject
            {
                ["PaymentDate"] = Day(-120), ["PeriodStartDate"] = Day(-139), ["PeriodEndDate"] = Day(-126),
                ["Lines"] = new JsonArray(new JsonObject { ["WorksiteId"] = 301, ["Hours"] = 36, ["Rate"] = 52.5 }),
            }));
            // The extra stub is seeded through the Start callback, before the app signs in and
            // reads its data.
            phone.LogIn();

            var screen = phone.Run("tap My Pay");
            Assert.Contains("> PayHistoryPage]", screen);
            // The stub from 5 days ago is listed before the one from 19 days ago, so the list is
            // newest first.
            Assert.True(screen.IndexOf("Pay Date " + Day(-5)) < screen.IndexOf("Pay Date " + Day(-19)));
            Assert.DoesNotContain("Pay Date " + Day(-120), screen);

            // The taps expand the detail sections of the first stub, which is the newest one.
            screen = phone.Run("tap View", "tap Tax Withholding", "tap Earnings", "tap Sick Accruals");
            Assert.Contains("# Pay History for " + Day(-5), screen);
            Assert.Contains("Gross Wages\n$4476.00", screen);
            // The federal amount expected is a tenth of the gross wages, $447.60 of $4476.00.
            Assert.Contains("Federal Income Tax\n  Amount\n  $447.60", screen);
            // The line amount is hours times rate, 12 × $58.00 = $696.00.
            Assert.Contains("Sangamon Valley Medical Center\n  Amount\n  $696.00\n  Hours\n  12.00\n  Rate\n  $58.00", screen);
            Assert.Contains("Illinois Paid Sick Time (hours)", screen);
        }

        [Fact]
        public void W4EditIsReadBackAndANegativeAmountGetsTheServersMessage()
        {
            using var phone = DeviceSession.Start();
            phone.LogIn();

            var screen = phone.Run("tap More", "tap Federal W-4");
            Assert.Contains("Withholding Status:\nSingle or Married filing separately", screen);

            // The worksheet opens in another app instead of in a page inside this app.
            Assert.Contains("(opened in another app: https://www.irs.gov/pub/irs-pdf/fw4.pdf)", phone.Run("tap Edit", "tap W4 Deductions Worksheet"));
            phone.Run("tap Head of Household", "type Deductions -50");
            screen = phone.Run("tap Save");
            // The negative amount is sent to the server, and the server's message is shown in the
            // dialog.
            Assert.Contains("-- dialog: Save W4 Information Error --\nAmounts can't be negative.", screen);

            // Only the amount is entered again after the dialog closes; the filing status chosen
            // earlier is still selected and is saved.
            screen = phone.Run("answer OK", "type Deductions 1500", "tap Save");
            Assert.Contains("[RootNavigationPage > FederalW4InformationPage]", screen);
            Assert.Contains("Withholding Status:\nHead of Household", screen);
            Assert.Contains("Deductions:\n$1,500.00\n", screen);
            // The stored amount is a decimal, and the read-back screen formats it with a thousands
            // separator.
            Assert.Equal(1500m, phone.Server.Store.O("W4").Dec("AmountOfDeductions"));
        }

        [Fact]
        public void DirectDepositEditIsReadBackAndARoutingNumberWithADashGetsTheAppsMessage()
        {
            using var phone = DeviceSession.Start();
            phone.LogIn();

            var screen = phone.Run("tap More", "tap Direct Deposit");
            Assert.Contains("Bank Name\n  Land of Lincoln Credit Union", screen);

            // The dash is rejected by the app before any request is sent, with the app's own
            // message.
            phone.Run("tap View", "type \"Routing Number\" 0710-0001");
            screen = phone.Run("tap Save");
            Assert.Contains("-- dialog: Invalid Account Number --\nRouting Number must have valid number\n", screen);

            screen = phone.Run("answer OK", "type \"Bank Name\" First Midwest Bank", "type \"Routing Number\" 071000013",
                "type \"Account Number\" 55501234", "tap Save");
            Assert.Contains("[RootNavigationPage > PaymentBankingElectionPage]", screen);
            Assert.Contains("Bank Name\n  First Midwest Bank", screen);
            Assert.Contains("Routing Number\n  071000013", screen);
            Assert.Contains("(toast: Banking Election Saved)", screen);
            // Single fails if more than one election is stored, so saving must leave exactly one
            // election.
            Assert.Equal("55501234", phone.Server.Store.All("PaymentElections").Single().Str("AccountNumber"));
        }
    }

    /// <summary>The error paths of the pay screens, through the app's repository.</summary>
    [Collection(AppStateCollection.Name)]
    public class PayErrorTests
    {
        [Fact]
        public async Task ElectionWithAFailingRoutingChecksumIsRefusedAndTheOldOneKept()
        {
            await using var app = await ApiApp.StartAsync();
            // Authentication must succeed before the profile calls, because they run as the
            // signed-in user.
            Assert.True((await app.Login.AuthenticateUser(app.UserName, app.Password)).isSuccess());
            int profileId = app.Server.Store.ProfileId;

            var result = await app.Profile.PutPaymentElection(profileId, new PaymentElectionResource
            {
                BankName = "First Midwest Bank", RoutingNumber = "071000014", AccountNumber = "55501234", Type = 1
            });

            // The repository returns the server's message as ErrorMsg.
            Assert.Equal("The routing number is not valid.", result.ErrorMsg);
            var kept = await app.Profile.GetPaymentElectionAsync(profileId);
            Assert.Equal(RepositoryResultStatus.Success, kept.Status);
            // Reading the elections again shows the seeded routing number, so the refused save
            // changed nothing.
            Assert.Equal("271975155", kept.Data.Single().RoutingNumber);
        }

        [Fact]
        public async Task W4WithAFilingStatusNotOfferedIsRefused()
        {
            await using var app = await ApiApp.StartAsync();
            Assert.True((await app.Login.AuthenticateUser(app.UserName, app.Password)).isSuccess());
            int profileId = app.Server.Store.ProfileId;
            var w4 = (await app.Profile.GetProfileW4InformationAsync(profileId)).Data;
            // The W-4 is read first and then changed to a filing status code the server does not
            // accept, with every other field left as loaded.
            w4.FilingStatusCode = "Married";

            var result = await app.Profile.PutProfileW4InformationAsync(profileId, w4);

            Assert.Equal("Choose a filing status.", result.ErrorMsg);
            // The stored filing status is still the seeded one.
            Assert.Equal("Single or Married filing separately", (await app.Profile.GetProfileW4InformationAsync(profileId)).Data.FilingStatusCode);
        }
    }
}
