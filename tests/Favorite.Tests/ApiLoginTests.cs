/*
 * Each test starts its own server and drives the app's LoginService against it. A correct sign-in
 * stores the returned token and decodes the identity from it. A wrong password leaves the token
 * empty. A repository call made before any sign-in fails and publishes the login-expired event.
 */
using System.Threading.Tasks;
using RenviTro.Helpers;
using Xunit;

namespace Favorite.Tests
{
    /// <summary>
    /// Signing in against the replacement server through the app's LoginService.
    /// </summary>
    [Collection(AppStateCollection.Name)]
    public class ApiLoginTests
    {
        [Fact]
        public async Task RightPasswordKeepsTheTokenAndTheIdentity()
        {
            await using var app = await ApiApp.StartAsync();

            // The user name and password come from the server store's first user, read by ApiApp,
            // so they match what the server checks.
            var result = await app.Login.AuthenticateUser(app.UserName, app.Password);

            Assert.True(result.isSuccess());
            Assert.Equal(result.getAuthToken(), app.Settings.LoginToken);
            // The identity's nameid is text, so the profile id is compared as its string form.
            Assert.Equal(app.Server.Store.ProfileId.ToString(), app.LocalProfile.GetApiIdentity().nameid);
            Assert.Equal("employee", app.LocalProfile.GetApiIdentity().LoginType);
            Assert.False(app.Settings.UserAuthTokenIsExpired());
        }

        [Fact]
        public async Task WrongPasswordIsRefusedAndNothingIsKept()
        {
            await using var app = await ApiApp.StartAsync();

            // Appending one character keeps the user name valid, so only the password check can
            // fail.
            var result = await app.Login.AuthenticateUser(app.UserName, app.Password + "x");

            Assert.False(result.isSuccess());
            Assert.Equal("The username or password you entered is incorrect.", result.getErrorDescription());
            Assert.True(string.IsNullOrEmpty(app.Settings.LoginToken));
            Assert.True(app.Settings.UserAuthTokenIsExpired());
        }

        [Fact]
        public async Task CallWithoutATokenRaisesLoginExpired()
        {
            await using var app = await ApiApp.StartAsync();
            var expired = 0;
            // The handler is held in a local and kept alive at the end because Prism subscriptions
            // hold a weak reference by default, and a collected handler would never count.
            System.Action onExpired = () => expired++;
            app.Events.GetEvent<LoginExpiredEvent>().Subscribe(onExpired);

            // Nothing has signed in, so the settings hold no token when this call is made.
            var result = await app.OptionSettings.GetOptionSettings(true);

            Assert.Equal(RenviTro.Repositories.RepositoryResultStatus.Failure, result.Status);
            Assert.Equal("Session has expired.", result.ErrorMsg);
            Assert.True(expired > 0);
            System.GC.KeepAlive(onExpired);
        }
    }
}
