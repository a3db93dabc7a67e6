using Android.Content;

namespace Favorite.Droid.Services
{
    /// <summary>
    /// Hands platform services the current activity as a Context (its application info and package
    /// manager), without tying them to the app's activity class.
    /// </summary>
    public interface IActivity
    {
        Context ActivityContext { get; }
    }
}
