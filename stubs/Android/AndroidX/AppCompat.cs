// Stands in for the Android platform (AndroidX.AppCompat.App), written from the app's calls.
namespace AndroidX.AppCompat.App
{
    public class AppCompatActivity : Android.App.Activity
    {
    }
}
