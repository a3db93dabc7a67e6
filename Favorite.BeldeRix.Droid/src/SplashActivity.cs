/*
 * Launcher splash screen that starts MainActivity on a background task each time it resumes. When
 * it is opened with a "google.message_id" extra, it adds an empty NotificationData as JSON under
 * "pushdata", which tells MainActivity that a notification opened the app.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using AndroidX.AppCompat.App;
using Favorite.Platform.Dtos;
using Newtonsoft.Json;
using System.Threading.Tasks;

namespace Favorite.BeldeRix.Droid
{
    [Activity(Theme = "@style/Theme.Splash", MainLauncher = true, NoHistory = true, ScreenOrientation = ScreenOrientation.Portrait)]
    public class SplashActivity : AppCompatActivity
    {
        protected override void OnResume()
        {
            base.OnResume();

            // Checked on every resume, so the flag follows whatever intent started this activity.
            HasNotification = this.Intent?.HasExtra("google.message_id") ?? false;

            Task startupWork = new Task(() => { DoStartup(); });
            startupWork.Start();
        }

        public bool HasNotification { get; set; }

        /// <summary>
        /// Ignores Back so the splash cannot be dismissed before MainActivity starts.
        /// </summary>
        public override void OnBackPressed() { }

        private void DoStartup()
        {
            Intent intent = new Intent(Android.App.Application.Context, typeof(MainActivity));
            if(HasNotification)
            {
                NotificationData notificationData = new NotificationData();
                var notificationDataJson = JsonConvert.SerializeObject(notificationData);
                intent.PutExtra("pushdata", notificationDataJson);
            }
            StartActivity(intent);
        }
    }
}
