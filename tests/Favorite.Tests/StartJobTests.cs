/*
 * These tests check the start path by driving a DeviceSession with text commands (type, tap,
 * answer, back, resume) and asserting on the screen text that Run returns or Screen holds, and on
 * records in the server's Store. Every test opens its own session with using, so it is disposed
 * when the test ends. The Collection attribute places the class in the shared DeviceSession
 * collection, and xUnit does not run tests of one collection in parallel. The tests rely on the
 * seeded data: the session's user name and password, and the first user's email.
 */
using System.Linq;
using StaffingApiServer;
using Xunit;

namespace Favorite.Tests
{
    /// <summary>The jobs around the start path, on the phone stand-in as a user does them.</summary>
    [Collection(DeviceSession.Collection)]
    public class StartJobTests
    {
        [Fact]
        public void AnEmptyFieldKeepsLoginDisabled()
        {
            using var phone = DeviceSession.Start();

            // Only the username is filled in and the password field stays empty, so the Login
            // button must still render as disabled.
            var screen = phone.Run("type Username " + phone.UserName);

            Assert.Contains("button: Login  (disabled)", screen);
        }

        [Fact]
        public void RememberedUserLogsInAgainAtTheNextStart()
        {
            using var phone = DeviceSession.Start();
            // Remember Me is expected to be on at start; the silent re-login below depends on it.
            Assert.Contains("switch: on", phone.Screen); // Remember Me
            phone.LogIn();
            phone.Run("back");

            // By the next start the server no longer accepts the session: the app goes back to the
            // login page and signs in again with the remembered user and password.
            phone.Server.Store.O("Server")["TokenSecret"] = "rotated";
            // The screen text holds everything shown while resuming, including the detour through
            // the login page.
            var screen = phone.Run("resume");

            Assert.Contains("-> LoginPage", screen);
            // HomeTabbedPage must appear after the first "\n# " marker, that is, after the login
            // page shows; if there is no marker, IndexOf gives -1 and Substring throws, which
            // fails the test.
            Assert.Contains("HomeTabbedPage", screen.Substring(screen.IndexOf("\n# ")));
            // The re-login has to finish without any dialog, such as a login error.
            Assert.DoesNotContain("-- dialog", screen);
        }

        [Fact]
        public void PasswordResetSendsTheRequest()
        {
            using var phone = DeviceSession.Start();
            // The email comes from the first seeded user, so the request names an existing
            // account.
            var email = phone.Server.Store.All("Users").First().Str("Email");

            var screen = phone.Run("tap Forgot Password");
            Assert.Contains("Password Reset Request", screen);
            screen = phone.Run("type Email " + email, "tap Submit");
            Assert.Contains("An email with a link to reset your password has been sent to " + email + ".", screen);
            phone.Run("answer Ok");

            // Single fails if the submit created no reset record or more than one.
            Assert.Single(phone.Server.Store.All("PasswordResets"));
            Assert.Contains("[LoginPage]", phone.Screen);
            Assert.DoesNotContain("popup", phone.Screen);
        }

        [Fact]
        public void SupportCallDialsTheNumberWithOnePlus()
        {
            using var phone = DeviceSession.Start();

            // Index 9 is the numbered element on the support screen that starts the call.
            var screen = phone.Run("tap Having trouble logging in? Contact Support", "tap 9");

            Assert.Contains("Call 1 (555) 010-0100", screen);
            // The tel: link puts a plus before the 1 that the dialog shows.
            Assert.Contains("(opened in another app: tel:+1 (555) 010-0100)", screen);
        }

        [Fact]
        public void ChangePasswordSavesTheNewPassword()
        {
            using var phone = DeviceSession.Start();
            phone.LogIn();

            phone.Run("tap More", "tap Change Password");
            // A new password changed after it was confirmed no longer matches.
            var screen = phone.Run("type \"Current Password\" " + phone.Password, "type \"New Password\" Changed#2025",
                "type \"Confirm Password\" Changed#2025", "type \"New Password\" Other#2025", "tap Save");
            // Confirm Password was typed before New Password was changed, so the two fields differ
            // and Save is refused.
            Assert.Contains("Please check that all required fields have been completed.", screen);

            // Typing the new password again makes it match the confirmation, so Save now succeeds.
            screen = phone.Run("answer OK", "type \"New Password\" Changed#2025", "tap Save");

            Assert.Contains("(toast: Changes Saved)", screen);
            Assert.Equal("Changed#2025", phone.Server.Store.All("Users").First().Str("Password"));
        }

        [Fact]
        public void ChangedSettingsAreSavedAndShownAgain()
        {
            using var phone = DeviceSession.Start();
            phone.LogIn();

            phone.Run("tap More", "tap Settings", "toggle \"Shift reminders\"");
            var screen = phone.Run("tap Save");
            Assert.Contains("-- dialog: Settings Updated --", screen);
            phone.Run("answer Ok", "back");

            screen = phone.Run("tap Settings");
            // The regex allows any element index between the label and the switch.
            Assert.Matches(@"Shift reminders\s+\[\d+\] switch: on", screen);
            var saved = phone.Server.Store.All("ProfileSettings").First(s => s.Str("Name") == "Shift reminders");
            // The setting is stored as one value, the string "True".
            Assert.Equal("True", saved.Strs("Values").Single());
        }

        [Fact]
        public void DiagnosticLogShowsWhatWasLogged()
        {
            using var phone = DeviceSession.Start();

            // A first sign-in by a new user switches logging on; the failed attempt is logged.
            phone.LogIn(password: "not-" + phone.Password);
            // Closes the error dialog so the next login starts from the login page.
            phone.Run("answer OK");
            phone.LogIn();

            var screen = phone.Run("tap More", "tap View Log");

            // The opening bracket is left out so the page matches wherever it sits in the
            // navigation path.
            Assert.Contains("LoggingPage]", screen);
            Assert.Contains("The username or password you entered is incorrect.", screen);
        }

        [Fact]
        public void LogOutReturnsToLogin()
        {
            using var phone = DeviceSession.Start();
            phone.LogIn();

            var screen = phone.Run("tap More", "tap Logout");
            Assert.Contains("Are you sure you want to Logout?", screen);
            screen = phone.Run("answer Ok");

            Assert.Contains("[LoginPage]", screen);
            // HomeTabbedPage must not appear, which shows the login page replaced the tabbed pages
            // instead of stacking on them.
            Assert.DoesNotContain("HomeTabbedPage", screen);
        }
    }
}
