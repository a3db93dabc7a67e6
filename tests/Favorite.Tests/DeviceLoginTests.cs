using Xunit;

namespace Favorite.Tests
{
    /// <summary>Start and sign-in, on the phone stand-in as a user does it.</summary>
    [Collection(DeviceSession.Collection)]
    public class DeviceLoginTests
    {
        [Fact]
        public void SeededUserLogsInFromTheLoginPageToTheHomeTabs()
        {
            using var phone = DeviceSession.Start();
            Assert.Contains("Splash screen", phone.Screen);
            Assert.Contains("[LoginPage]", phone.Screen);

            // With no arguments, LogIn types the seeded user's credentials and taps Login.
            var screen = phone.LogIn();

            Assert.Contains("HomeTabbedPage", screen);
            Assert.DoesNotContain("-- dialog", screen);
        }

        [Fact]
        public void WrongPasswordShowsTheAppsErrorAndStaysOnTheLoginPage()
        {
            using var phone = DeviceSession.Start();

            // The "not-" prefix makes the password wrong whatever the seed holds.
            var screen = phone.LogIn(password: "not-" + phone.Password);

            Assert.Contains("-- dialog: Authentication Error --", screen);
            Assert.Contains("The username or password you entered is incorrect.", screen);
            // The dialog must be answered before the login page shows without it.
            screen = phone.Run("answer OK");
            Assert.Contains("[LoginPage]", screen);
            Assert.DoesNotContain("-- dialog", screen);
        }
    }
}
