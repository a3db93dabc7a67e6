/*
 * Each test starts the app on its own device session and checks its Android side. The launcher
 * activity must leave MainActivity alone on the stack, showing the login page. A notification with
 * no data fields, tapped in the tray, opens the calendar tab. A message pushed while the app
 * sleeps is posted to the tray under its sender's id.
 */
using System.Linq;
using Android.StandIn;
using Favorite.BeldeRix.Droid;
using Favorite.BeldeRix.Views;
using Xamarin.Forms.Platform.Android;
using Xunit;

namespace Favorite.Tests
{
    /// <summary>The Android app: its launcher activity, MainActivity and push messages.</summary>
    [Collection(DeviceSession.Collection)]
    public class AndroidStartTests
    {
        [Fact]
        public void LauncherActivityStartsMainActivityWithTheLoginPage()
        {
            using var phone = DeviceSession.Start();

            var activity = Assert.IsType<MainActivity>(AndroidSystem.TopActivity);
            Assert.Single(AndroidSystem.ActivityStack); // the splash activity keeps no history
            Assert.IsType<LoginPage>(((FormsAppCompatActivity)activity).CurrentPage);
            // The static ActivityContext must be this same running instance, not another
            // MainActivity.
            Assert.Same(activity, MainActivity.ActivityContext);
        }

        [Fact]
        public void NotificationWithoutDataTappedInTheTrayOpensTheCalendar()
        {
            using var phone = DeviceSession.Start();
            phone.LogIn();

            // The push holds only a notification block and no data fields, and it arrives while
            // the app sleeps.
            var screen = phone.Run("sleep", "push {\"notification\":{\"title\":\"Favorite\",\"body\":\"Your schedule changed\"}}", "open 1", "wait 500");

            Assert.Contains("HomeTabbedPage > CalendarPage]", screen);
        }

        [Fact]
        public void MessageArrivingInTheBackgroundIsPostedUnderItsSendersId()
        {
            using var phone = DeviceSession.Start();
            phone.Run("sleep");
            Assert.False(AndroidSystem.IsAppInForeground);

            phone.Run("push {\"notificationType\":\"NewMessage\",\"senderId\":\"42\",\"title\":\"New message\",\"message\":\"Can you cover Friday?\"}");

            // The notification id is the senderId, 42. Android replaces a posted notification that
            // has the same id, so a second message from this sender would replace the first.
            var posted = Assert.Single(AndroidSystem.Tray, n => n.Id == 42);
            Assert.Equal(MainActivity.DEFAULT_NOTIFICATION_CHANNEL_ID, posted.Notification.ChannelId);
            Assert.Equal("Can you cover Friday?", posted.Notification.Extras.GetString("android.text"));
            // The tap intent carries the push as JSON in the pushdata extra. SenderId there is the
            // number 42, not the string "42" that was sent.
            Assert.Contains("\"SenderId\":42", posted.Notification.ContentIntent.Intent.GetStringExtra("pushdata"));
        }
    }
}
