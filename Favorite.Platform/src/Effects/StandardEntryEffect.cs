using Xamarin.Forms;

namespace Favorite.Platform.Effects
{
    /// <summary>
    /// Asks the platform to draw a picker or date picker like the app's standard entry. It is
    /// resolved as "Favorite.StandardEntryEffect"; without a platform effect of that name the
    /// control keeps its usual look.
    /// </summary>
    public class StandardEntryEffect : RoutingEffect
    {
        public StandardEntryEffect() : base("Favorite.StandardEntryEffect")
        {
        }
    }
}
