/*
 * Holds the two orientation strings and one shared instance, which OrientationPage uses as the
 * MessagingCenter sender.
 */
namespace Favorite.Platform.Controls
{
    public class OrientationMessage
    {
        public const string Landscape = "Landscape";
        public const string Portrait = "Portrait";

        public static OrientationMessage Instance { get; } = new OrientationMessage();
    }
}
