/*
 * Saves each refreshed Firebase registration token to Xamarin.Essentials preferences under
 * "PushToken" whenever Firebase reports a token change.
 */
using Android.App;
using Firebase.Iid;
using Xamarin.Essentials;

namespace Favorite.BeldeRix.Droid.PushNotification
{
    [Service(Exported = true)]
    [IntentFilter(new[] { "com.google.firebase.INSTANCE_ID_EVENT" })]
    public class RaltavexFirebaseIIDService : FirebaseInstanceIdService
    {
        // Only written here; nothing in this class reads it back.
        string Token { get; set; }

        public override void OnTokenRefresh()
        {
            Token = FirebaseInstanceId.Instance.Token;
            Preferences.Set("PushToken", Token);
        }
    }
}
