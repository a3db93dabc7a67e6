/*
 * An empty BoxView subclass that adds no members or behavior of its own.
 */
using Xamarin.Forms;

namespace Favorite.Platform.Controls
{
    public class KeyboardHeightAdjuster : BoxView
    {
        public KeyboardHeightAdjuster()
        {
        }
    }
}
