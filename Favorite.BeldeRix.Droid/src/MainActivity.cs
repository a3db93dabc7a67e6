using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Favorite.Droid.Renderers;
using Favorite.Droid.Services;
using Favorite.Platform.Dtos;
using Google.Places;
using Newtonsoft.Json;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace Favorite.BeldeRix.Droid
{
    /// <summary>
    /// Hosts the Forms application. Started by SplashActivity, or by a tapped notification with
    /// the notification's data in the "pushdata" extra.
    /// </summary>
    [Activity(Label = "Favorite", Icon = "@drawable/icon", Theme = "@style/MainTheme", MainLauncher = false, LaunchMode = LaunchMode.SingleTop,
        ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation | ConfigChanges.UiMode | ConfigChanges.ScreenLayout | ConfigChanges.SmallestScreenSize)]
    public class MainActivity : FormsAppCompatActivity, IActivity
    {
        public const string DEFAULT_NOTIFICATION_CHANNEL_ID = "default_notification_channel";

        /// <summary>
        /// The running activity, for services that post notifications or read the package.
        /// </summary>
        public static Context ActivityContext { get; private set; }

        Context IActivity.ActivityContext => ActivityContext;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            ActivityContext = this;

            Forms.Init(this, savedInstanceState);
            // Loads Favorite.Droid, so its renderers are found.
            ExtendedEntryRenderer.Init();

            PlacesApi.Initialize(ApplicationContext, new AppConfigurationSettings().GoogleApiToken);

            CreateNotificationChannel();

            var notificationData = ReadNotificationData(Intent);
            var app = new App(new AndroidInitializer(this), notificationData != null);

            LoadApplication(app);

            // Started by a notification, App leaves the routing to this call.
            if (notificationData != null)
            {
                app.HandleNotificationOnStartup(notificationData);
            }
        }

        /// <summary>
        /// A notification tapped while the activity is running comes here (single top).
        /// </summary>
        protected override void OnNewIntent(Intent intent)
        {
            base.OnNewIntent(intent);

            var notificationData = ReadNotificationData(intent);

            if (notificationData != null)
            {
                (global::Xamarin.Forms.Application.Current as App)?.HandleNotificationOnStartup(notificationData);
            }
        }

        private static NotificationData ReadNotificationData(Intent intent)
        {
            var json = intent?.GetStringExtra("pushdata");

            return string.IsNullOrEmpty(json) ? null : JsonConvert.DeserializeObject<NotificationData>(json);
        }

        /// <summary>
        /// From API 26 a notification is shown only on a channel the app has created.
        /// </summary>
        private void CreateNotificationChannel()
        {
            if ((int)Build.VERSION.SdkInt < 26)
            {
                return;
            }

            var channel = new NotificationChannel(DEFAULT_NOTIFICATION_CHANNEL_ID, "Notifications", NotificationImportance.Default)
            {
                Description = "Shifts, messages and document requests"
            };

            NotificationManager.FromContext(this).CreateNotificationChannel(channel);
        }
    }
}
